/*
 * Gets a sample ready to start. It marks the sample active and moves the rotary valve to its wait
 * position. On sixteen-position channels it then moves straight on to the sample position.
 * Pressure updates on the sample are off during these moves and turned back on afterwards. On a
 * first start the start pressure is checked against the channel maximum; restarts skip that check.
 * The countdown to start and a flush with true as its flag then follow.
 */
using Belrador.Logging;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Core;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps;
using Norlanex.Modules.Sampling.Process.SubProcesses;
using System;

namespace Norlanex.Modules.Sampling.Process.SubProcesses
{
    internal sealed class PrepareSampleSubProcess : Norlanex.Infrastructure.Process.E1900ProcessBase<SamplingParameters>
    {
        internal PrepareSampleSubProcess(CoreChannel core) : base(core, "SamplingProcess")
        {
        }

        protected override bool PerformProcess(object arg)
        {
            if (!(arg is SamplingParameters parameters))
            {
                return true;
            }

            try
            {
                RunStep(new SetSampleAsActive(Core, parameters));
                parameters.Sample.DisablePressureUpdates();
                RunSubProcess(new MoveRotaryToWaitSubProcess(Core), parameters);
                // Other channels stay at the wait position here; PerformSampleSubProcess later
                // runs the move to the sample position for every channel type.
                if (parameters.ChannelConfiguration.IsSixteenPosition())
                {
                    RunSubProcess(new MoveRotaryToSampleSubProcess(Core), parameters);
                }

                parameters.Sample.EnablePressureUpdates();

                if (!parameters.IsSampleRestart)
                {
                    RunStep(new CheckMaxStartPsia(Core, parameters));
                }

                RunStep(new CountdownToStart(Core, parameters));
                RunStep(new Flush(Core, parameters, true));
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Core.LogDirectory, ex, "");
                parameters.IsCancelled = true;
            }

            return parameters.IsCancelled;
        }
    }
}

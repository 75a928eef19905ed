/*
 * Runs the active part of a sample in order: rotary valve to the sample position, the sample relay
 * flag, CS1200 to its sampling position, recording the start pressure, and the monitor-and-adjust
 * loop. WasSampleCancelled keeps the cancel flag as it stood when the loop returned, before the
 * later cleanup stage can change it. Any exception is logged and cancels the run.
 */
using Belrador.Logging;
using Norlanex.Models.Core;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps;
using Norlanex.Modules.Sampling.Process.SubProcesses;
using System;

namespace Norlanex.Modules.Sampling.Process.SubProcesses
{
    internal sealed class PerformSampleSubProcess : Norlanex.Infrastructure.Process.E1900ProcessBase<SamplingParameters>
    {
        internal PerformSampleSubProcess(CoreChannel core) : base(core, "SamplingProcess")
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
                RunSubProcess(new MoveRotaryToSampleSubProcess(Core), parameters);
                RunStep(new SetSampleRelayFlag(Core, parameters));
                RunSubProcess(new MoveCS1200ToSampleSubProcess(Core), parameters);
                RunStep(new RecordStartPsia(Core, parameters));
                RunSubProcess(new MonitorAndAdjustSampleSubProcess(Core), parameters);
                parameters.WasSampleCancelled = parameters.IsCancelled;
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

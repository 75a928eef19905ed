/*
 * Moves the rotary valve to the sample's position on channels whose configuration, looked up by
 * channel, uses a rotary valve; other channels return the cancel flag unchanged. The target is the
 * display name of the parameters' position. The moving state is shown only on a first start, not
 * on a restart. The move runs only if the run is not already cancelled. A cancel during the move
 * sets a rotary move error and copies the sample's status and notes into the abort state. Any
 * exception is logged and cancels the run.
 */
using Belrador.Logging;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.Sampling.Process.Parameters;
using System;

namespace Norlanex.Modules.Sampling.Process.SubProcesses
{
    internal sealed class MoveRotaryToSampleSubProcess : Norlanex.Infrastructure.Process.E1900ProcessBase<SamplingParameters>
    {
        internal MoveRotaryToSampleSubProcess(CoreChannel core) : base(core, "SamplingProcess")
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
                if (!parameters.Configuration.GetChannelConfiguration(Channel).UsesRotaryValve())
                {
                    return parameters.IsCancelled;
                }

                parameters.RotaryValveTargetPosition = parameters.Position.GetDisplayName();
                if (!parameters.IsSampleRestart)
                {
                    parameters.Sample.SetMovingState("Moving to sample position");
                }

                if (!parameters.IsCancelled)
                {
                    RunStep(new MoveRotaryValve(Core, parameters));
                    if (parameters.IsCancelled)
                    {
                        SetRotaryMoveError(parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Core.LogDirectory, ex, "");
                parameters.IsCancelled = true;
            }

            return parameters.IsCancelled;
        }

        private void SetRotaryMoveError(SamplingParameters parameters)
        {
            parameters.Sample.SetRotaryMoveError();
            parameters.AbortChannelState = parameters.Sample.ChannelStatus;
            parameters.AbortNotes = parameters.Sample.Notes;
        }
    }
}

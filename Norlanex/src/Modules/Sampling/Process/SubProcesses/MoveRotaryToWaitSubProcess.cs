/*
 * Moves the rotary valve to the position before the sample's own position ahead of the countdown.
 * This happens only on eight-position channels and only on a first start; restarts and other
 * channel types return the cancel flag unchanged. The wait position comes from looking up the
 * display name of the sample position in the core's rotary positions and taking that entry's
 * previous position. If the run is not already cancelled the valve moves there. A cancel during
 * that move sets a rotary move error and saves the sample's status and notes as the abort state.
 */
using Belrador.IMS.RotaryValvePositions;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.Sampling.Process.Parameters;

namespace Norlanex.Modules.Sampling.Process.SubProcesses
{
    internal sealed class MoveRotaryToWaitSubProcess : Norlanex.Infrastructure.Process.E1900ProcessBase<SamplingParameters>
    {
        internal MoveRotaryToWaitSubProcess(CoreChannel core) : base(core, "SamplingProcess")
        {
        }

        protected override bool PerformProcess(object arg)
        {
            if (!(arg is SamplingParameters parameters))
            {
                return true;
            }

            if (parameters.IsSampleRestart)
            {
                return parameters.IsCancelled;
            }

            if (!parameters.ChannelConfiguration.IsEightPosition())
            {
                return parameters.IsCancelled;
            }

            parameters.RotaryValveTargetPosition = ((IRotaryValvePositionData)Core.RotaryPositions.GetPosition(parameters.Position.GetDisplayName())).PreviousPositionAsString;
            parameters.Sample.SetMovingState("Moving to wait position");
            if (!parameters.IsCancelled)
            {
                RunStep(new MoveRotaryValve(Core, parameters));
                if (parameters.IsCancelled)
                {
                    SetRotaryMoveError(parameters);
                }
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

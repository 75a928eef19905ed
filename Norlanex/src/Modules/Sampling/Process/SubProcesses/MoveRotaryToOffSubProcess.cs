/*
 * Moves the rotary valve one position on from its current position at the end of a sample, but
 * only on eight-position channels; other channels return the cancel flag unchanged. The target is
 * the next position, taken as a string from the core's current rotary position data. A rotary move
 * error and the abort state are saved only when the move itself caused the cancel. The result is
 * the cancel flag.
 */
using Belrador.IMS.RotaryValvePositions;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.Sampling.Process.Parameters;

namespace Norlanex.Modules.Sampling.Process.SubProcesses
{
    internal sealed class MoveRotaryToOffSubProcess : Norlanex.Infrastructure.Process.E1900ProcessBase<SamplingParameters>
    {
        internal MoveRotaryToOffSubProcess(CoreChannel core) : base(core, "SamplingProcess")
        {
        }

        protected override bool PerformProcess(object arg)
        {
            if (!(arg is SamplingParameters parameters))
            {
                return true;
            }

            if (!parameters.ChannelConfiguration.IsEightPosition())
            {
                return parameters.IsCancelled;
            }

            parameters.RotaryValveTargetPosition = ((IRotaryValvePositionData)Core.CurrentRotaryPosition).NextPositionAsString;
            parameters.Sample.SetMovingState("Moving to off position");
            var wasProcessCancelledAlready = parameters.IsCancelled;
            RunStep(new MoveRotaryValve(Core, parameters), true);
            if (!wasProcessCancelledAlready && parameters.IsCancelled)
            {
                SetRotaryMoveError(parameters);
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

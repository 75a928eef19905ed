/*
 * Closes the CS1200 after a sample by setting its target to positive off, moving it there, and
 * then running AdjustCS1200 with true as its third argument. If the core has stopped
 * communicating, the sample gets a no-communication error and the run is cancelled. A movement
 * error is saved on the sample and as the abort state only when the run was not cancelled before
 * the adjust step and became cancelled during it. That way an earlier cause, such as lost
 * communication, is not overwritten.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps;

namespace Norlanex.Modules.Sampling.Process.SubProcesses
{
    internal sealed class MoveCS1200ToPositiveOffSubProcess : Norlanex.Infrastructure.Process.E1900ProcessBase<SamplingParameters>
    {
        internal MoveCS1200ToPositiveOffSubProcess(CoreChannel core) : base(core, "SamplingProcess")
        {
        }

        protected override bool PerformProcess(object arg)
        {
            if (!(arg is SamplingParameters parameters))
            {
                return true;
            }

            parameters.CS1200TargetPosition = CS1200Positions.PositiveOff;
            RunStep(new MoveCS1200ToPosition(Core, parameters), true);
            parameters.Sample.SetMovingState("Moving CS1200 to positive off");
            if (!Core.IsCommunicating)
            {
                parameters.Sample.SetNoCommunicationError();
                parameters.IsCancelled = true;
            }

            var wasProcessCancelledAlready = parameters.IsCancelled;
            RunStep(new AdjustCS1200(Core, parameters, true), true);
            if (!wasProcessCancelledAlready && parameters.IsCancelled)
            {
                SetCS1200MovementError(parameters);
            }

            return parameters.IsCancelled;
        }

        private void SetCS1200MovementError(SamplingParameters parameters)
        {
            parameters.Sample.SetCS1200MoveError();
            parameters.AbortChannelState = parameters.Sample.ChannelStatus;
            parameters.AbortNotes = parameters.Sample.Notes;
        }
    }
}

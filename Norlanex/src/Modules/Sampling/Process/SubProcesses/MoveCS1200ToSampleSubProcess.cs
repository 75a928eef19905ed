/*
 * Moves the CS1200 to its sampling position: the grab-sample position when grab sample mode is on,
 * otherwise the calibrated position. After the move, the sample shows a moving state built from
 * the next move direction, except on a restart. The adjust step runs only if the run is not
 * already cancelled. A cancel during that step sets a CS1200 move error on the sample and copies
 * the sample's status and notes into the abort state. A cancel raised by the move step itself does
 * not set that error.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.Sampling.Process.Parameters;

namespace Norlanex.Modules.Sampling.Process.SubProcesses
{
    internal sealed class MoveCS1200ToSampleSubProcess : Norlanex.Infrastructure.Process.E1900ProcessBase<SamplingParameters>
    {
        internal MoveCS1200ToSampleSubProcess(CoreChannel core) : base(core, "SamplingProcess")
        {
        }

        protected override bool PerformProcess(object arg)
        {
            if (!(arg is SamplingParameters parameters))
            {
                return true;
            }

            if (parameters.ChannelConfiguration.IsGrabSampleModeEnabled)
            {
                parameters.CS1200TargetPosition = CS1200Positions.GrabSample;
            }
            else
            {
                parameters.CS1200TargetPosition = CS1200Positions.Calibrated;
            }

            RunStep(new MoveCS1200ToPosition(Core, parameters));
            if (!parameters.IsSampleRestart)
            {
                parameters.Sample.SetMovingState($"{parameters.NextMoveDirection.ToString()} CS1200");
            }

            if (!parameters.IsCancelled)
            {
                RunStep(new AdjustCS1200(Core, parameters, true));
                if (parameters.IsCancelled)
                {
                    SetCS1200MovementError(parameters);
                }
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

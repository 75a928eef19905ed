/*
 * Works out how far and which way the CS1200 must turn to reach the calibrated, positive-off or
 * grab-sample position named in the parameters. It writes the direction and step count back to the
 * parameters without moving anything. It finishes in a single tick, so a step such as
 * AdjustCS1200, which reads those values when built, can then perform the move. Any other target
 * position value throws.
 */
using System;

using System.Diagnostics;

using Belrador.Common.Utils;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Process.Parameters;
using Norlanex.Models.Core.Base;
using Norlanex.Infrastructure.Process.Steps.Base;
using BelradorFP.Enums;
using BelradorFP.Events.StepStatus;
using BelradorFP.Modules.RX63N;

namespace Norlanex.Infrastructure.Process.Steps
{
    internal sealed class MoveCS1200ToPosition : StepBase<ProcessParametersBase>
    {
        public MoveCS1200ToPosition(CoreChannelBase core, ProcessParametersBase parameters)
            : base(core, parameters)
        {
            // No timeout is used; the step stops its own timer after its first tick.
            IsTimeOutEnabled = false;
        }

        protected override bool Skip()
        {
            // Skipping leaves the parameters' direction and step count unchanged.
            SetStatus("Skipping");
            return true;
        }

        protected override void Tick()
        {
            // Direction is set before the position check in CalculateStepsToMove. So when that
            // check throws, NextMoveDirection has already been updated while the step count has
            // not.
            DetermineDirectionToMove();
            CalculateStepsToMove();
            StopTimer();
        }

        private void CalculateStepsToCalibratedPosition()
        {
            // Example: calibrated 250 and current 400 give 150 steps. The sign is dropped because
            // direction is chosen separately.
            Parameters.CS1200StepsToMove = Math.Abs(FlowProfessor.CalibratedStepPosition - FlowProfessor.CurrentStepPosition);
        }

        private void CalculateStepsToGrabSamplePosition()
        {
            Parameters.CS1200StepsToMove = Math.Abs(FlowProfessor.GrabSamplePosition - FlowProfessor.CurrentStepPosition);
        }

        private void CalculateStepsToMove()
        {
            // A negative current position stops the step with an exception before any step count
            // is written.
            if (IsCurrentStepPositionValid() == false) { throw new Exception("A Negative step position indicates that the current step position is inaccurate.  Re-calibrate the position to zero before continuing"); }

            switch (Parameters.CS1200TargetPosition)
            {
                case CS1200Positions.Calibrated:
                    CalculateStepsToCalibratedPosition();
                    break;
                case CS1200Positions.PositiveOff:
                    CalculateStepsToPositiveOffPosition();
                    break;
                case CS1200Positions.GrabSample:
                    CalculateStepsToGrabSamplePosition();
                    break;
                default:
                    throw new Exception("Invalid position type provided");
            }
        }

        private void CalculateStepsToPositiveOffPosition()
        {
            Parameters.CS1200StepsToMove = Math.Abs(FlowProfessor.PositiveOffStepPosition - FlowProfessor.CurrentStepPosition);
        }

        private void DetermineCalibratedPositionDirection()
        {
            // Each Determine method compares the current position with its target: below means
            // Open, and above means Close.
            if (FlowProfessor.CurrentStepPosition < FlowProfessor.CalibratedStepPosition)
            {
                SetCS1200ToOpen();
                return;
            }

            if (FlowProfessor.CurrentStepPosition > FlowProfessor.CalibratedStepPosition)
            {
                SetCS1200ToClose();
                return;
            }

            //We don't want the valve at positive off so we don't instantly open the valve...
            SetCS1200ToOpen();
        }

        private void DetermineDirectionToMove()
        {
            switch (Parameters.CS1200TargetPosition)
            {
                case CS1200Positions.Calibrated:
                    DetermineCalibratedPositionDirection();
                    break;
                case CS1200Positions.PositiveOff:
                    DeterminePositiveOffPositionDirection();
                    break;
                case CS1200Positions.GrabSample:
                    DetermineGrabSamplePositionDirection();
                    break;
                default:
                    throw new Exception("Invalid position type provided");
            }
        }

        private void DetermineGrabSamplePositionDirection()
        {
            if (FlowProfessor.CurrentStepPosition < FlowProfessor.GrabSamplePosition)
            {
                SetCS1200ToOpen();
                return;
            }

            if (FlowProfessor.CurrentStepPosition > FlowProfessor.GrabSamplePosition)
            {
                SetCS1200ToClose();
                return;
            }

            // Reached only when the positions match. The direction becomes Open, while the step
            // count computed next is 0.
            if (FlowProfessor.CurrentStepPosition.Equals(FlowProfessor.GrabSamplePosition))
            {
                SetCS1200ToOpen();
            }
        }

        private void DeterminePositiveOffPositionDirection()
        {
            if (FlowProfessor.CurrentStepPosition < FlowProfessor.PositiveOffStepPosition)
            {
                SetCS1200ToOpen();
                return;
            }

            if (FlowProfessor.CurrentStepPosition > FlowProfessor.PositiveOffStepPosition)
            {
                SetCS1200ToClose();
                return;
            }

            // As in the grab-sample case, equal positions give a step count of 0. AdjustCS1200
            // treats 0 steps as no move, so the Open direction moves nothing by itself.
            if (FlowProfessor.CurrentStepPosition.Equals(FlowProfessor.PositiveOffStepPosition))
            {
                SetCS1200ToOpen();
            }
        }

        private bool IsCurrentStepPositionValid()
        {
            // Zero counts as valid; only negative positions are rejected.
            return FlowProfessor.CurrentStepPosition >= 0;
        }

        private void SetCS1200ToClose()
        {
            Parameters.NextMoveDirection = CS1200SpinDirections.Close;
        }

        private void SetCS1200ToOpen()
        {
            Parameters.NextMoveDirection = CS1200SpinDirections.Open;
        }
    }
}

/*
 * Works out how far and in which direction the CS1200 should move by handing the shared parameters
 * and the current step position to SamplingAdjustmentCalculator in a single tick. On finishing, it
 * copies the last raw flow rate, target flow rate, current position, move direction and steps to
 * move into the current adjustment record. It creates that record first if none exists.
 */
using Norlanex.Models.Core.Base;
using Norlanex.Modules.Sampling.Models.Diagnostics;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps.Base;
using System;

namespace Norlanex.Modules.Sampling.Process.Steps
{
    internal sealed class DetermineSampleAdjustment : SamplingStepBase
    {
        internal DetermineSampleAdjustment(CoreChannelBase core, SamplingParameters parameters) : base(core, parameters)
        {
            IsTimeOutEnabled = false;
        }

        protected override bool Finish()
        {
            if (Parameters.CurrentSamplingAdjustmentData == null)
            {
                Parameters.CurrentSamplingAdjustmentData = new SamplingAdjustmentData();
            }

            Parameters.CurrentSamplingAdjustmentData.CurrentFlowRate = Parameters.LastRawRecordedFlowRate;
            Parameters.CurrentSamplingAdjustmentData.TargetFlowRate = Parameters.TargetFlowRate;
            Parameters.CurrentSamplingAdjustmentData.CurrentPosition = FlowProfessor.CurrentStepPosition;
            Parameters.CurrentSamplingAdjustmentData.DirectionMoved = Parameters.NextMoveDirection;
            Parameters.CurrentSamplingAdjustmentData.StepsToMove = Parameters.CS1200StepsToMove;

            return true;
        }

        protected override void Tick()
        {
            Norlanex.Infrastructure.Utils.SamplingAdjustmentCalculator.SetSampleAdjustment(Parameters, FlowProfessor.CurrentStepPosition);
            StopTimer();
        }

        protected override void OnErrorThrown(Exception ex)
        {
            // Cleared before the base handling so that MonitorAndAdjustSampleSubProcess, which
            // runs the adjust step only while an adjustment is needed, skips it after a failed
            // calculation.
            SetAsNoAdjustment();
            base.OnErrorThrown(ex);
        }

        private void SetAsNoAdjustment()
        {
            Parameters.CS1200StepsToMove = 0;
            Parameters.IsAdjustmentNeeded = false;
        }
    }
}

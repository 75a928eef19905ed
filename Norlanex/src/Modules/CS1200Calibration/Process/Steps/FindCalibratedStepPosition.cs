/*
 * Derives the CS1200's calibrated step position from the recorded flow rate benchmarks and the
 * channel's calibrated flow rate, then stores it on FlowProfessor. The work happens in the first
 * Tick, which stops the timer afterwards so it runs once. Success publishes a
 * CalibratedPositionSuccessEvent with true, and an error reported through OnErrorThrown publishes
 * it with false, so listeners hear an outcome either way.
 */
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Utils.PositionAdjustment;
using Norlanex.Models.Core.Base;
using Norlanex.Modules.CS1200Calibration.Process.Parameters;
using Norlanex.Modules.CS1200Calibration.Process.Steps.Base;
using BelradorFP.Extensions;
using BelradorFP.Utils;
using System;

namespace Norlanex.Modules.CS1200Calibration.Process.Steps
{
	internal sealed class FindCalibratedStepPosition : CS1200CalibrationStepBase
	{
		internal FindCalibratedStepPosition(CoreChannelBase core, CS1200CalibrationParameters parameters) : base(core, parameters)
		{
		}

		protected override void OnErrorThrown(Exception ex)
		{
			base.OnErrorThrown(ex);
			RaiseCalibratedPositionSuccess(false);
		}

		protected override bool Start()
		{
			ClearStatusAndError();
			return base.Start();
		}

		protected override void Tick()
		{
			ClearExpiredStepError();
			if (!Parameters.FlowRateBenchmarksViewModel.HasBenchmarks)
			{
				// Without benchmarks there is nothing to project from, so the step fails rather
				// than guess a position.
				throw new Exception("Flow Rate Benchmarks must be ran first");
			}

			SetCalibratedFlowPosition();
			StopTimer();
		}

		private void RaiseCalibratedPositionSuccess(bool value)
		{
			if (EventAggregator != null)
			{
				EventAggregator.GetEvent<CalibratedPositionSuccessEvent>().Publish(new CalibratedPositionSuccessEventArgs(value, ChannelId));
			}
		}

		private void SetCalibratedFlowPosition()
		{
			// Bundles the benchmarks with the target calibrated flow and the current and max step
			// positions; SetProjectedPositionForFlowRate then fills in ProjectedPosition.
			var data = new PositionAdjustmentData(1, Channel, Parameters.Restrictor, Parameters.FlowRateBenchmarksViewModel.Collection, Parameters.ChannelConfiguration.CalibratedFlowRateCCMin, FlowProfessor.CurrentStepPosition, FlowProfessor.MaxStepPosition);

			CurrentPositionAdjustmentHelper.SetProjectedPositionForFlowRate(data);

			// A missing projection, or one equal to the positive off position, counts as no usable
			// calibrated position.
			if (data.ProjectedPosition == null || data.ProjectedPosition == FlowProfessor.PositiveOffStepPosition)
			{
				throw new Exception($"Could not find the calibrated step position for the sample flow rate of {Parameters.ChannelConfiguration.FormattedCalibratedFlowRate} cc/min");
			}
			FlowProfessor.SetPositionAsCalibrated(data.ProjectedPosition.Value);
			// The error line is used here to show the completion notice next to the status text.
			SetStepError("Calibration is complete");
			SetStepStatus($"Calibrated Flow Rate is {Parameters.ChannelConfiguration.FormattedCalibratedFlowRate.ToString()} cc/min\rCalibrated Position is now set to {FlowProfessor.CalibratedStepPosition.ToString()}");
			RaiseCalibratedPositionSuccess(true);
		}
	}
}

/*
 * Pauses the calibration until the operator confirms that the calibration tubing is attached. It
 * then sets the rotary valve target to position 1 and moves the valve on eight-position channels.
 * The step controller is cleared before and after, so the caller must restore its own titles once
 * this returns. Any exception during the wait or the valve move is logged and turned into a
 * cancellation instead of propagating.
 */
using Belrador.Logging;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.CS1200Calibration.Process.Parameters;
using Norlanex.Modules.CS1200Calibration.Process.Steps;
using Norlanex.Infrastructure.Process.Parameters;
using System;

namespace Norlanex.Modules.CS1200Calibration.Process.SubProcesses
{
	internal sealed class WaitToAttachAndMoveToPositionSubProcess : E1900ProcessBase<CS1200CalibrationParameters>
	{
		internal WaitToAttachAndMoveToPositionSubProcess(CoreChannel core) : base(core, "CS1200CalibrationProcess")
		{
		}

		protected override bool PerformProcess(object arg)
		{
			var parameters = arg as CS1200CalibrationParameters;

			if (parameters == null)
			{
				return true;
			}

			// reset step notifications
			parameters.StepStatusController?.ResetAll();

			//Set title and descriptions
			parameters.StepStatusController?.SetTitleAndStepDescriptions(
				"Attach Calibration Tubing",
				"Press Continue when ready",
				"", "", ""
			);
			try
			{
				// Highlights the single "Press Continue" line while WaitToAttach runs.
				parameters.StepStatusController?.SetNextStepAsActive();
				this.RunStep(new WaitToAttach(Core, parameters));

				parameters.RotaryValveTargetPosition = "1";
				if (ChannelConfiguration.IsEightPosition())
				{
					this.RunStep(new MoveRotaryValve(Core, parameters));
				}
			}
			catch (Exception ex)
			{
				DebugLog.WriteToLog(Core.LogDirectory, ex);
				parameters.IsCancelled = true;
			}
			// reset step notifications
			parameters.StepStatusController?.ResetAll();
			// Returns true on cancellation, whether the steps set it or a caught exception did.
			return parameters.IsCancelled;
		}

		private bool UsesRotaryValve(ProcessParametersBase parameters)
		{
			var config = parameters.Configuration.GetChannelConfiguration(parameters.Channel);
			return config.UsesRotaryValve();
		}
	}
}

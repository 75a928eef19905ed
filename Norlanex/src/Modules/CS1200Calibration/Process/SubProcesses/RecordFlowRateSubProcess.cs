/*
 * Takes one flow rate measurement at the CS1200's current position. It evacuates with the rotary
 * valve at position 0, switches the valve to position 1, then waits and measures. The steps work
 * through the shared parameters, and PerformSetFlowRateBenchMarksSubProcess reads
 * LastRecordedFlowRate afterwards. The valve moves only on eight-position configurations that run
 * with a ballast.
 */
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Core;
using Norlanex.Modules.CS1200Calibration.Process.Parameters;
using Norlanex.Modules.CS1200Calibration.Process.Steps;
using BelradorFP.Extensions;
using Norlanex.Infrastructure.Process;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process.Steps;

namespace Norlanex.Modules.CS1200Calibration.Process.SubProcesses
{
	/// <summary>
	/// This subprocess evacuates and measures flow rate
	/// </summary>
	internal sealed class RecordFlowRateSubProcess : E1900ProcessBase<CS1200CalibrationParameters>
	{

		internal RecordFlowRateSubProcess(CoreChannel core) : base(core, "CS1200CalibrationProcess")
		{
		}

		protected override bool PerformProcess(object arg)
		{
			var parameters = arg as CS1200CalibrationParameters;
			if (parameters == null)
			{
				return true;
			}

			parameters.RotaryValveTargetPosition = "0";
			MoveRotaryValveIfNecessary(parameters);

			this.RunStep(new EvacuateCS1200(Core, parameters));

			parameters.RotaryValveTargetPosition = "1";
			MoveRotaryValveIfNecessary(parameters);

			this.RunStep(new WaitToMeasureFlowRate(Core, parameters));
			this.RunStep(new MeasureFlowRate(Core, parameters));

			// Returns the shared cancel flag so the calling loop can stop.
			return parameters.IsCancelled;
		}

		private void MoveRotaryValveIfNecessary(CS1200CalibrationParameters parameters)
		{
			if (parameters.ChannelConfiguration.IsEightPosition() && parameters.RequiredBallast.HasBallast())
			{
				this.RunStep(new MoveRotaryValve(Core, parameters));
			}
		}
	}
}

/*
 * Waits until a helper judges the channel pressure ready to measure, showing the helper's status
 * on every Tick until then. At that point it marks the flow rate too fast if pressure is at or
 * above 8 psia, then stops the timer. Start clears that flag and the step's status, so no value
 * from a previous run carries over.
 */
using Norlanex.Modules.CS1200Calibration.Process.Parameters;
using Norlanex.Models.Core.Base;
using BelradorFP.Modules.CS1200Calibration.MeasureFlowRate;
using BelradorFP.Utils;
using Norlanex.Infrastructure.Enums;

namespace Norlanex.Modules.CS1200Calibration.Process.Steps
{
  internal sealed class WaitToMeasureFlowRate : Base.CS1200CalibrationStepBase
  {
    /// <summary>
    /// Checked here in addition to the helper, which is constructed with a max measure value of 4
    /// psia.
    /// </summary>
    private const double MAX_MEASURE_PSIA = 8d;
    private readonly WaitToMeasureHelper _FlowRateWaitToMeasureHelper;

    internal WaitToMeasureFlowRate(Norlanex.Models.Core.Base.CoreChannelBase core, CS1200CalibrationParameters parameters)
    : base(core, parameters)
    {
      _FlowRateWaitToMeasureHelper = new WaitToMeasureHelper(isFlowRateBenchMark: false, maxMeasurePsia: 4d);
    }

    protected override bool Finish()
    {
      return true;
    }

    protected override bool Skip()
    {
      return true;
    }

    protected override bool Start()
    {
      Parameters.IsFlowRateTooFastToMeasure = false;
      ClearStatusAndError();

      return true;
    }

    protected override void Tick()
    {
      ClearExpiredStepError();

      if (!_FlowRateWaitToMeasureHelper.GetIsCompleted(Pressure))
      {
        SetStepStatus(_FlowRateWaitToMeasureHelper.Status);
        return;
      }

      // For example, a reading of 9 psia when the helper completes sets IsFlowRateTooFastToMeasure
      // to true. A reading of 7.5 leaves it false.
      if (Pressure >= MAX_MEASURE_PSIA)
      {
        Parameters.IsFlowRateTooFastToMeasure = true;
      }

      StopTimer();
    }
  }
}

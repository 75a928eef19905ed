/*
 * Measures flow rate from pressure events. Each PressureUpdated event passes the timestamp and
 * psia to a calculator. The psig, calculated rate and DAC value go to a helper that decides
 * completion, and the helper's averaged rate is published. Tick only polls the completion flag
 * that the handler sets. Once the flag is set, Tick waits briefly, unsubscribes, records whether
 * the measurement was too short, and stops the timer. Start subscribes; completion, Finish and
 * errors all unsubscribe. Finish also writes the helper's diagnostic data to the log under a
 * per-channel name.
 */
using Norlanex.Modules.CS1200Calibration.Process.Parameters;
using Norlanex.Models.Core.Base;
using BelradorFP.Modules.CS1200Calibration.MeasureFlowRate;
using BelradorFP.Modules.FlowRate.Models;
using BelradorFP.Utils;
using System;
using System.Threading.Tasks;
using Norlanex.Infrastructure.Models;
using Belrador.Logging;

namespace Norlanex.Modules.CS1200Calibration.Process.Steps
{
  internal sealed class MeasureFlowRate : Base.CS1200CalibrationStepBase
  {
    private const double MAX_MEASURE_DURATION_SECS = 10 * 60;
    private readonly FlowRateCalculator _FlowRateCalculator;
    private readonly MeasureFlowRateHelper _MeasureFlowRateHelper;
    /// <summary>
    /// Shared between the event handler, which sets it, and Tick, which reads it. Once true, later
    /// pressure events are ignored.
    /// </summary>
    private bool _IsCompleted;

    internal MeasureFlowRate(Norlanex.Models.Core.Base.CoreChannelBase core, CS1200CalibrationParameters parameters)
      : base(core, parameters)
    {
      // The step-level timeout is off. The step ends when the helper reports completion.
      IsTimeOutEnabled = false;

      _FlowRateCalculator = new FlowRateCalculator(totalVolumeML: parameters.TotalVolumeML,
            atmospherePsia: AtmospherePsia,
            sampleIntervalSecs: parameters.SampleIntervalSecs, 
            logDirectory: LogDirectory);

      _MeasureFlowRateHelper = new MeasureFlowRateHelper(sampleIntervalSec: _FlowRateCalculator.SampleIntervalSec,
          sampleVariance: 0.01, minMeasurePsig: 0.7, minMeasureDurationSecs: -3,
          isFlowRateBenchMark: false);

      // In benchmark mode the short-duration warning is disabled. LoadResults likewise reports a
      // short measurement as an error only outside benchmark mode.
      if (Parameters.IsFlowRateBenchMark)
      {
        _MeasureFlowRateHelper.DisableShortMeasureDurationWarning();
      }
      else
      {
        _MeasureFlowRateHelper.EnableShortMeasureDurationWarning();
      }
    }

    protected override bool Start()
    {
      _MeasureFlowRateHelper.StartTimer();

      SubscribeToChannelPressureUpdated();

      return base.Start();
    }

    protected override bool Finish()
    {
      UnsubscribeFromChannelPressureUpdated();

      DebugLog.WriteToLog(LogDirectory,
          _MeasureFlowRateHelper.GetDiagnosticData().ToString(),
          String.Format("CH{0}_MeasureFlowRate", ChannelId));

      return base.Finish();
    }

    private void UnsubscribeFromChannelPressureUpdated()
    {
      if (ChannelPressure != null)
      {
        // Removing a handler that is not attached has no effect, so the repeated unsubscribe calls
        // from completion, Tick, Finish and errors can all run.
        ChannelPressure.PressureUpdated -= new ChannelPressureUpdatedEventHandler(ChannelPressure_PressureUpdated);
      }
    }

    private void SubscribeToChannelPressureUpdated()
    {
      if (ChannelPressure != null)
      {
        ChannelPressure.PressureUpdated += new ChannelPressureUpdatedEventHandler(ChannelPressure_PressureUpdated);
      }
    }

    private void ChannelPressure_PressureUpdated(DateTimeOffset timeStamp, double psia, double psig, int dac)
    {
      try
      {
        // Drops events that arrive after completion but before the unsubscribe below takes effect.
        if (_IsCompleted)
        {
          return;
        }

        var flowRate = _FlowRateCalculator.CalculateFlowRate(timeStamp, psia);

        // The helper's decision, not the calculator's, ends the measurement. The helper's status
        // is shown on every event.
        _IsCompleted = _MeasureFlowRateHelper.GetIsCompleted(psigPressure: psig, calculatedFlowRate: flowRate, dac: dac);
        SetStatus(_MeasureFlowRateHelper.Status);

        // Runs on every event, including the one that completes, so the final average is
        // published.
        UpdateAndRecordFlowRate();

        if (_IsCompleted)
        {
          UnsubscribeFromChannelPressureUpdated();
        }
      }
      catch (Exception error)
      {
        // Exceptions here are logged to the general log folder and not rethrown, so they never
        // reach OnErrorThrown.
        DebugLog.WriteToLog(Infrastructure.Directories.Paths.Current.Logs, error, String.Format("CH{0}", ChannelId));
      }
    }

    protected override void Tick()
    {
      ClearExpiredStepError();

      if (!_IsCompleted)
      {
        return;
      }

      const int delayMs = 500;
      // Blocks the calling thread for 500 ms before the results are read.
      Task.Delay(delayMs).Wait();

      UnsubscribeFromChannelPressureUpdated();

      LoadResults();

      SetStepStatus(String.Format("Recorded flow rate: {0} cc/min Time Elapsed: {1} sec",
        Parameters.LastRecordedFlowRate.ToString(), 
        Elapsed.TotalSeconds.ToString("N0")));

      StopTimer();
      return;
    }

    protected override void OnErrorThrown(Exception ex)
    {
      UnsubscribeFromChannelPressureUpdated();
      HandleStepError(ex);
    }

    private void LoadResults()
    {
      // The too-fast flag is always copied from the helper. A short measurement becomes a step
      // error only outside benchmark mode, and otherwise the helper's status is shown.
      Parameters.IsFlowRateTooFastToMeasure = _MeasureFlowRateHelper.IsMeasureDurationTooShort;

      if (_MeasureFlowRateHelper.IsMeasureDurationTooShort && !Parameters.IsFlowRateBenchMark)
      {
        SetStepError(_MeasureFlowRateHelper.Status);
        return;
      }
      SetStepStatus(_MeasureFlowRateHelper.Status);
    }

    private void UpdateAndRecordFlowRate()
    {
        // The helper's raw average is stored as the raw flow rate. The formatted value, kept in
        // its own units rather than converted to Lpm, is stored as the flow rate.
        double rawValue = _MeasureFlowRateHelper.AverageFlowRate;
        double flowRate = FlowRateFormatter.Format(rawValue, convertToLpm: false);
        SetRawFlowRate(value: rawValue);
        SetFlowRate(value: flowRate);
    }
  }
}

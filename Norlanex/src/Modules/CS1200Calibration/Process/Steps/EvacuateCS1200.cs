/*
 * Evacuates the manifold by opening a valve and letting a helper judge the inHg vacuum against a
 * duration chosen from the total volume. On each Tick, the step starts an attempt if none is
 * running, passes the vacuum reading to the helper and shows progress. When the helper stops
 * evacuating, the step closes the valve. The step ends once the helper reports success; a failed
 * attempt leaves no attempt running, so the next Tick starts another. When five attempts have been
 * made and none is running, an exception is thrown. The valve is closed on finish and on error.
 */
using Norlanex.Modules.CS1200Calibration.Process.Parameters;
using Norlanex.Models.Core.Base;
using System;
using BelradorFP.Extensions;
using BelradorFP.Modules.CS1200Calibration.Evacuation;
using BelradorFP.Modules.RX63N;
using Belrador.Common.Extensions;
using Belrador.Common.Extensions.Scientific;

namespace Norlanex.Modules.CS1200Calibration.Process.Steps
{
  internal sealed class EvacuateCS1200 : Base.CS1200CalibrationStepBase
  {
    private readonly EvacuateCS1200Helper _EvacuateCS1200Helper;
    /// <summary>
    /// Number of attempts begun. StartEvacuation raises it and GetIsMaxAttemptsExceeded compares it
    /// with five.
    /// </summary>
    private int _EvacuationAttempts;
    /// <summary>
    /// True while an attempt runs. It stops StartEvacuation from reopening the valve or counting
    /// again on every Tick, and it keeps the attempt limit from firing in the middle of an attempt.
    /// </summary>
    private bool _IsEvacuationStarted;

    internal EvacuateCS1200(Norlanex.Models.Core.Base.CoreChannelBase core, CS1200CalibrationParameters parameters)
      : base(core, parameters)
    {
      // The step-level timeout is off. The step ends only through the helper's success or the
      // exception once the attempt limit is reached.
      IsTimeOutEnabled = false;
      _EvacuateCS1200Helper = new EvacuateCS1200Helper(GetEvacuationDurationFromTotalVolume(), false, 5d);
    }

    protected override bool Finish()
    {
      FlowProfessor.CloseValve();
      return true;
    }

    protected override void OnErrorThrown(Exception ex)
    {
      FlowProfessor.CloseValve();
      HandleStepError(ex);
    }

    protected override void OnTimeOut()
    {
      Finish();
    }

    protected override bool Start()
    {
      ClearStatusAndError();
      return true;
    }

    protected override void Tick()
    {
      ClearExpiredStepError();

      if (!GetIsCS1200Evacuated())
      {
        return;
      }

      StopTimer();
    }

    /// <summary>
    /// Returns seconds by comparing the total volume with ballast volumes. A volume above the
    /// Conventional volume gives 120. A volume above the enum member one below Conventional gives
    /// 60. Any smaller volume gives 30.
    /// </summary>
    private double GetEvacuationDurationFromTotalVolume()
    {
      var ballastTypes = BelradorFP.Enums.BallastTypes.Conventional;

      if (Parameters.TotalVolumeML > ballastTypes.GetVolumeML())
      {
        return 2 * 60d;
      }

      // Decrementing the enum moves to the member whose underlying value is one less than
      // Conventional.
      ballastTypes--;

      if (Parameters.TotalVolumeML > ballastTypes.GetVolumeML())
      {
        return 60d;
      }

      return 30d;
    }

    /// <summary>
    /// Returns the helper's Success flag for this Tick. The limit is checked first, so the throw
    /// happens before any new attempt opens the valve.
    /// </summary>
    private bool GetIsCS1200Evacuated()
    {
      if (GetIsMaxAttemptsExceeded())
      {
        throw new Exception(String.Format("Could not evacuate manifold to target of {0} inHg\r" +
          "Please change to a new vacuum source", 20.ToString()));
      }

      StartEvacuation();
      // The helper works in inHg, against its 20 inHg target.
      _EvacuateCS1200Helper.MonitorEvacuation(InHgVacuum);

      // While the helper still reports evacuating, the status shows its duration and elapsed
      // seconds. Otherwise the attempt is closed out and its result reported.
      if (_EvacuateCS1200Helper.IsEvacuating)
      {
        SetStepStatus(String.Format("Evacuating for {0} secs\rElapsed: {1} secs",
          _EvacuateCS1200Helper.EvacuationDurationSecs.ToString("N0"),
          _EvacuateCS1200Helper.ElapsedSeconds.ToString("N0")));
      }
      else
      {
        StopEvacuation();
      }

      return _EvacuateCS1200Helper.Success;
    }

    private bool GetIsMaxAttemptsExceeded()
    {
      int maxAttempts = 5;

      // Allows five attempts. This returns true once the count reaches five and no attempt is running.
      if (_EvacuationAttempts > (maxAttempts - 1) && !_IsEvacuationStarted)
      {
        return true;
      }

      return false;
    }

    private void StartEvacuation()
    {
      if (_IsEvacuationStarted)
      {
        return;
      }

      FlowProfessor.OpenValve();

      // Counted only when a new attempt actually opens the valve, because of the early return
      // above.
      _EvacuationAttempts++;

      _EvacuateCS1200Helper.StartEvacuation();

      _IsEvacuationStarted = true;
    }

    private void StopEvacuation()
    {
      FlowProfessor.CloseValve();


      // Success gives a finished status. Failure sets a step error naming the attempt number, e.g.
      // "Attempt 2 failed...".
      if (_EvacuateCS1200Helper.Success)
      {
        SetStepStatus("Evacuation Finished");
      }
      else
      {
        SetStepError(String.Format("Attempt {0} failed to reach target of {1} inHg, retrying...", _EvacuationAttempts, 20));
      }

       // Clearing the flag lets the next Tick start a new attempt or reach the attempt-limit
       // check.
       _IsEvacuationStarted = false;
    }
  }
}

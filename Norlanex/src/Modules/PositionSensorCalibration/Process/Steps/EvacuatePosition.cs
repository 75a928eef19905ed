/*
 * Evacuates the manifold through the flow valve in repeated timed attempts and ends the step once
 * an attempt succeeds. Each tick starts an attempt if none is running, feeds the helper the
 * current gauge pressure in inHg, and closes the valve when the helper stops evacuating. A failed
 * attempt clears the started flag, so the next tick opens the valve and starts a new attempt. The
 * attempt counter is shared across these retries: after five failed attempts the next check
 * throws, and the error path closes the valve and hands the exception to HandleStepError.
 */
using System;
using BelradorFP.Modules.CS1200Calibration.Evacuation;
using Norlanex.Modules.PositionSensorCalibration.Process.Steps.Base;
using Belrador.Common.Extensions.Scientific;

namespace Norlanex.Modules.PositionSensorCalibration.Process.Steps
{
    internal sealed class EvacuatePosition : PositionSensorCalibrationStepBase
    {
        #region Fields

        private readonly EvacuateCS1200Helper _EvacuateCS1200Helper;
        private int _EvacuationAttempts;
        private bool _IsEvacuationStarted;

        #endregion
        #region Constructors

        internal EvacuatePosition(Norlanex.Models.Core.Base.CoreChannelBase core, PositionSensorCalibrationParameters parameters) : base(core, parameters)
        {
            // The step's time-out is turned off, so the attempt limit in GetIsMaxAttemptsExceeded
            // is what ends a failing evacuation.
            IsTimeOutEnabled = false;
            // The helper gets the fixed 30-second duration returned by
            // GetEvacuationDurationFromTotalVolume; the volume is not read.
            _EvacuateCS1200Helper =
                new EvacuateCS1200Helper(GetEvacuationDurationFromTotalVolume(), false,
                    5);
        }

        #endregion
        #region Protected Methods

        protected override bool Finish()
        {
            // The valve is closed on normal finish as well as in OnErrorThrown, so neither path
            // leaves it open.
            FlowProfessor.CloseValve();
            return base.Finish();
        }

        protected override void OnErrorThrown(Exception ex)
        {
            FlowProfessor.CloseValve();
            HandleStepError(ex);
        }

        protected override bool Start()
        {
            SetStatusAndAddToLog("Starting evacuation ...");
            return base.Start();
        }

        protected override void Tick()
        {
            // The timer keeps ticking through failed attempts and stops only once the helper
            // reports success.
            if (!GetIsCS1200Evacuated()) return;
            base.StopTimer();
        }

        #endregion
        #region Private Methods

        private double GetEvacuationDurationFromTotalVolume()
        {
            return 30;
        }

        private bool GetIsCS1200Evacuated()
        {
            // The limit is checked only between attempts, so a running attempt always finishes.
            // The counter goes up when an attempt starts, so attempts 1 to 5 run, and the check
            // before a sixth one throws (5 > 4).
            if (!_IsEvacuationStarted && GetIsMaxAttemptsExceeded())
                throw new Exception(
                    $"Could not evacuate manifold to target of {20.ToString()} inHg\rPlease change to a new vacuum source");

            // This does nothing while an attempt is already running, so the valve is opened and
            // the counter bumped once per attempt.
            StartEvacuation();
            
            _EvacuateCS1200Helper.MonitorEvacuation(FlowProfessor.Psig.ConvertToInchHgFromPsi());
            
            if (_EvacuateCS1200Helper.IsEvacuating)
            {
                SetStatus(
                    $"Evacuating for {_EvacuateCS1200Helper.EvacuationDurationSecs:N0} secs\rElapsed: {_EvacuateCS1200Helper.ElapsedSeconds:N0} secs");
            }
            else
            {
                // When the helper is no longer evacuating, the attempt has ended, whether it
                // succeeded or not.
                StopEvacuation();
            }

            return _EvacuateCS1200Helper.Success;
        }

        private bool GetIsMaxAttemptsExceeded()
        {
            if (_EvacuationAttempts > 4) return true;
            return false;
        }

        private void StartEvacuation()
        {
            if (_IsEvacuationStarted) return;
            FlowProfessor.OpenValve();
            _EvacuationAttempts += 1;
            _EvacuateCS1200Helper.StartEvacuation();
            _IsEvacuationStarted = true;
        }

        private void StopEvacuation()
        {
            FlowProfessor.CloseValve();
            if (_EvacuateCS1200Helper.Success)
            {
                SetStatusAndAddToLog("Evacuation Finished");
            }
            else
            {
                // If we exceed max evacuation attempts an exception is thrown, so keep in mind this is part of a loop
                SetStatusAndAddToLog(
                    $"Attempt {_EvacuationAttempts} failed to reach target of {20} inHg, retrying...");
            }
            // Clearing the flag lets the next tick begin a new attempt, unless the limit check
            // throws first.
            _IsEvacuationStarted = false;
        }

        #endregion
    }
}

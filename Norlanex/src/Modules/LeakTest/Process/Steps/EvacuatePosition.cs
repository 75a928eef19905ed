/*
 * Drives one position's evacuation as a ticked step that ends when EvacuateCS1200Helper reports
 * success. The shared parameters supply the position and the log, and FlowProfessor works the
 * valve. Each tick either starts a new attempt or feeds the position's vacuum to the helper, and
 * closes the attempt once the helper stops evacuating.
 */
using System;
using BelradorFP.Modules.CS1200Calibration.Evacuation;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Core.Base;

namespace Norlanex.Modules.LeakTest.Process.Steps
{
    /// <summary>
    /// Opens the vacuum valve and watches the position's vacuum until the helper reports success. A
    /// failed attempt closes the valve and restarts on the next tick. After five attempts the step
    /// throws.
    /// </summary>
    internal sealed class EvacuatePosition : LeakTestStepBase
    {
        private readonly EvacuateCS1200Helper _EvacuateCS1200Helper;
        /// <summary>
        /// Counts attempts started; StartEvacuation increases it before the helper runs.
        /// </summary>
        private int _EvacuationAttempts;
        /// <summary>
        /// True while an attempt is open. It keeps the valve from reopening on each tick and
        /// shields an attempt in progress from the attempt limit.
        /// </summary>
        private bool _IsEvacuationStarted;

        internal EvacuatePosition(CoreChannelBase core, LeakTestParameters parameters)
            : base(core, parameters)
        {
            // No step timeout is used; the attempt limit is what bounds a run that never succeeds.
            IsTimeOutEnabled = false;
            _EvacuateCS1200Helper = new EvacuateCS1200Helper(30, false, 5);
        }

        protected override bool Finish()
        {
            // Closes the valve again, even though StopEvacuation already closed it after the
            // successful attempt.
            FlowProfessor.CloseValve();
            return true;
        }

        protected override bool Skip()
        {
            return true;
        }

        protected override bool Start()
        {
            Parameters.AddEntryToLeakTestLog($"{DateTime.Now} - Evacuating Position {Parameters.Position.GetDisplayName()} ...");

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

            // Reached only when the helper reports success; stopping the timer ends the ticks.
            StopTimer();
        }

        protected override void OnErrorThrown(Exception ex)
        {
            base.OnErrorThrown(ex);
            SetStatus(ex.Message);
            // The valve is closed on any error, including the attempt-limit exception.
            FlowProfessor.CloseValve();
        }

        private bool GetIsCS1200Evacuated()
        {
            if (GetIsMaxAttemptsExceeded())
            {
                string errorMessage = string.Format("Could not evacuate position to target of {0} inHg\rPlease change to a new vacuum source", 20);

                Parameters.AddEntryToLeakTestLog($"{DateTime.Now} - {errorMessage}");

                throw new Exception(errorMessage);
            }

            StartEvacuation();

            // The evacuated position's own vacuum, not that of the channel's current position,
            // which the leak test does not set.
            _EvacuateCS1200Helper.MonitorEvacuation(ChannelPressure.GetInHgVacuum(Parameters.Position));

            if (_EvacuateCS1200Helper.IsEvacuating)
            {
                SetStatus($"Evacuating for {_EvacuateCS1200Helper.EvacuationDurationSecs:N0} secs\rElapsed: {_EvacuateCS1200Helper.ElapsedSeconds:N0} secs");
            }
            else
            {
                StopEvacuation();
            }

            return _EvacuateCS1200Helper.Success;
        }

        private bool GetIsMaxAttemptsExceeded()
        {
            // Worked case: attempts 1 to 5 each start and fail. The flag is cleared after the
            // fifth, the count is 5, which is over 4, and the next tick throws. Because of the
            // flag test, an attempt in progress runs to its end.
            if (_EvacuationAttempts > 4 && !_IsEvacuationStarted)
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

            _EvacuationAttempts++;
            _EvacuateCS1200Helper.StartEvacuation();

            _IsEvacuationStarted = true;
        }

        private void StopEvacuation()
        {
            FlowProfessor.CloseValve();

            string logMessage = string.Empty;

            if (_EvacuateCS1200Helper.Success)
            {
                logMessage = $"Position {Parameters.Position.GetDisplayName()} Evacuation Finished";
            }
            else
            {
                logMessage = $"Attempt {_EvacuationAttempts} failed to reach target of {20} inHg, retrying...";
            }

            Parameters.AddEntryToLeakTestLog($"{DateTime.Now} - {logMessage}");

            SetStatus(logMessage);
            // Clearing the flag makes the next tick's StartEvacuation open the valve for a new
            // attempt after a failure.
            _IsEvacuationStarted = false;
        }
    }
}

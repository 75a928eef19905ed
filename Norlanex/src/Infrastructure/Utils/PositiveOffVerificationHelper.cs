/*
 * Watches the average absolute pressure on one channel and steps the CS1200 valve closed 500 steps
 * at a time when that pressure keeps rising while the valve sits at or below its positive-off
 * position. CheckPositiveOffPosition must be polled; after a 120-second start-up delay it checks
 * the gating conditions and compares readings taken at least 60 seconds apart. It counts
 * consecutive rises above 0.010 psi/min and closes the valve once the count exceeds four.
 * Subscriptions filtered on the channel's display name feed the relay and busy flags and the
 * external reset, and each step is traced and appended to a log file.
 */
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Logging;
using Belrador.MVVM.Models.Base;
using BelradorFP.Modules.RX63N;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Instruments;
using Prism.Events;
using System;
using System.Collections.Generic;

namespace Norlanex.Infrastructure.Utils
{
    internal sealed class PositiveOffVerificationHelper : EventAggregatorBindableBase
    {
        #region Constructors

        internal PositiveOffVerificationHelper(IEventAggregator eventAggregator, E1900FlowProfessor flowProfessor) : base(eventAggregator)
        {
            _LogPath = Paths.Current.Logs + "PositiveOffVerificationLog.txt";
            _FlowProfessor = flowProfessor;
            _Filter = _FlowProfessor.Channel.GetDisplayName();
            SubscribeToRelayFlagChanged();
            SubscribeToIsBusyChanged();
            SubscribeToResetPositiveOffVerification();
            // This is set after _LogPath and _Filter because the setter calls Reset, which writes
            // a log line using both.
            InternalIsPressureIncreasing = false;
            _StartTime = DateTime.Now;
        }

        #endregion Constructors

        #region Private Methods

        private bool WriteToLog(string message)
        {
            LogHelper.TimeStampedTraceWriteLine(message);
            var lstLogMessage = new List<string>() { string.Format("Logged at {0}: {1}", DateTime.Now.ToString(), message) };
            // Each message goes to trace output and is appended to the log file with a timestamp
            // prefix; the write result is returned, but no caller here uses it.
            return LogWriter.WriteToFile(_LogPath, lstLogMessage, true, false);
        }

        void SubscribeToIsBusyChanged()
        {
            if (EventAggregator != null)
                EventAggregator.GetEvent<IsBusyChangedEvent>().Subscribe(OnIsBusyChangedCallBack);
        }

        private void OnIsBusyChangedCallBack(IsBusyChangedEventArgs e)
        {
            if (e.ProcessGroup != _Filter)
                return;

            // Only the calibration and leak-check processes of this channel change the busy flag;
            // busy events from other processes leave it as it is.
            if (e.Filter == "CS1200CalibrationProcess" || e.Filter == "LeakCheckProcess")
                _IsBusy = e.Value;
        }

        double _ElapsedSecondsFromStart
        {
            get { return (DateTime.Now - _StartTime).TotalSeconds; }
        }

        bool InternalIsPressureIncreasing
        {
            get { return _IsPressureIncreasing; }
            set
            {
                // Setting false clears the rise count and last reading; setting true keeps them.
                if (!value) Reset();
                _IsPressureIncreasing = value;
            }
        }

        void SetIsInitialDelayElapsed()
        {
            if (_ElapsedSecondsFromStart > INITIAL_DELAY_SECONDS)
            {
                _IsInitialDelayElapsed = true;
                return;
            }
            _IsInitialDelayElapsed = false;
        }

        bool GetIsInitialDelayElapsed()
        {
            // Once the delay has passed the result is latched, so the clock is no longer read.
            if (!_IsInitialDelayElapsed)
                SetIsInitialDelayElapsed();
            return _IsInitialDelayElapsed;
        }

        #endregion Private Methods

        #region Internal Methods

        internal void CheckPositiveOffPosition()
        {
            if (!GetIsInitialDelayElapsed())
                return;

            UpdateIsPressureIncreasing();
            // This reads the field that UpdateIsPressureIncreasing has just set.
            if (InternalIsPressureIncreasing)
                AdjustCS1200PositiveOffPosition();
        }

        string GetPositiveOffVerificationLogHeader()
        {
            return string.Format("Positive Off Verification - CH {0}: ", _Filter);
        }

        void AdjustCS1200PositiveOffPosition()
        {
            // The check runs before the 500 steps are added, so the total can reach up to 500
            // steps past MaxStepPosition before further closes are refused. Only a reset event
            // clears it.
            if (_ActualStepsMoved > _FlowProfessor.MaxStepPosition)
            {
                WriteToLog(string.Format("{0} Unable to adjust further, max total step adjustment of {1} has been exceeded", GetPositiveOffVerificationLogHeader(), _FlowProfessor.MaxStepPosition.ToString()));
                return;
            }

            if (_FlowProfessor.IsMotorBusy)
            {
                WriteToLog(string.Format("{0} Unable to adjust, motor is currently busy", GetPositiveOffVerificationLogHeader()));
                return;
            }

            _FlowProfessor.SpinMotorClose(CS1200_STEPS_TO_CLOSE);
            _ActualStepsMoved += CS1200_STEPS_TO_CLOSE;
            WriteToLog(string.Format("{0} Closing CS1200 {1} steps", GetPositiveOffVerificationLogHeader(), CS1200_STEPS_TO_CLOSE.ToString()));
            // Clearing the count and last reading means that five new consecutive rises, spanning
            // at least five minutes, are needed before the next close.
            Reset();
        }

        bool CanCS1200Close()
        {
            // A close may not take the position below zero. At step 300 a 500-step close is
            // refused, so positions under 500 never pass the check.
            if ((_FlowProfessor.CurrentStepPosition - CS1200_STEPS_TO_CLOSE) < 0) return false;
            return true;
        }

        bool GetIsPressureBelowAtmospheric()
        {
            // With an atmosphere of 14.7 psia the threshold is 13.965 psia; only a pressure under
            // that allows checking.
            var absoluteThreshold = _FlowProfessor.AtmospherePsia * MIN_ATMOSPHERIC_PSIA_PERCENT;
            if (_FlowProfessor.PsiaAverage < absoluteThreshold)
                return true;
            return false;
        }

        bool GetCanCheckForPressureIncrease()
        {
            if (!GetIsPressureBelowAtmospheric()) return false;
            if (!GetIsCS1200WithinCheckPosition()) return false;
            if (_RelayFlag) return false;
            if (_IsBusy) return false;
            return true;
        }

        bool GetHasPressureCheckTimeElapsed()
        {
            if (GetSecondsElapsedFromLastReading() < PRESSURE_CHECK_DURATION_SECS)
                return false;
            return true;
        }

        bool GetIsCS1200WithinCheckPosition()
        {
            if (!CanCS1200Close()) return false;
            if (_FlowProfessor.CurrentStepPosition <= _FlowProfessor.PositiveOffStepPosition)
                return true;
            return false;
        }

        bool GetIsPressureIncreaseCountAboveThreshold()
        {
            if (_PressureIncreaseCount > MAX_PRESSURE_INCREASE_COUNT)
                return true;
            return false;
        }

        bool GetIsPressureIncreasing()
        {
            var currentReading = new TimeStampedPressure(_FlowProfessor.PsiaAverage);

            // The first reading after a reset only opens the window. Once it is stored the elapsed
            // time is zero, so the method returns false.
            if (_LastReading == null)
                _LastReading = currentReading;

            if (!GetHasPressureCheckTimeElapsed())
                return false;

            var psiPerMinute = GetPsiPerMinute(currentReading);
            SetPressureIncreaseCount(psiPerMinute);
            // The last reading is replaced only after a full window, so each rate covers at least
            // 60 seconds.
            _LastReading = currentReading;

            return GetIsPressureIncreaseCountAboveThreshold();
        }

        double GetPsiPerMinute(TimeStampedPressure currentReading)
        {
            WriteToLog(string.Format("{0} Current Position {1}, Current {2}, Last {3}", GetPositiveOffVerificationLogHeader(), _FlowProfessor.CurrentStepPosition.ToString(), currentReading.ToString(), _LastReading.ToString()));

            // Flat or falling pressure yields zero, which resets the count in
            // SetPressureIncreaseCount.
            if (currentReading.Pressure <= _LastReading.Pressure)
                return 0;

            var pressureDelta = Math.Abs(currentReading.Pressure - _LastReading.Pressure);
            var timePeriod = (currentReading.TimeStamp - _LastReading.TimeStamp).TotalMinutes;
            // For example, 13.500 to 13.520 psia over 1.5 minutes gives 0.020 / 1.5 = 0.013
            // psi/min, which is above the 0.010 threshold. The window is at least a minute, so the
            // divisor is never zero.
            var psiPerMinute = pressureDelta / timePeriod;

            WriteToLog(string.Format("{0} {1} psi/min leak rate", GetPositiveOffVerificationLogHeader(), psiPerMinute.ToString("N3")));

            return psiPerMinute;
        }

        double GetSecondsElapsedFromLastReading()
        {
            if (_LastReading == null) return 0;
            return (DateTimeOffset.UtcNow - _LastReading.TimeStamp).TotalSeconds;
        }

        private void OnRelayFlagChangedCallBack(RelayFlagChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.Filter) || _Filter != e.Filter)
                return;
            _RelayFlag = e.Value;
        }

        private void OnResetPositiveOffVerificationCallBack(ResetPositiveOffVerificationEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.Filter) || _Filter != e.Filter)
                return;
            // An external reset also clears the total steps moved, which allows closes again after
            // the limit was reached.
            Reset();
            _ActualStepsMoved = 0;
        }

        void Reset()
        {
            ResetPressureIncreaseCount();
            _LastReading = null;
            WriteToLog(string.Format("{0} Reset", GetPositiveOffVerificationLogHeader()));
        }

        void ResetPressureIncreaseCount()
        {
            _PressureIncreaseCount = 0;
        }

        void SetPressureIncreaseCount(double psiPerMinute)
        {
            // Only consecutive rises count. One rate at or under 0.010 psi/min starts the count
            // over, and five rises in a row trip the threshold.
            if (psiPerMinute > PRESSURE_INCREASING_THRESHOLD_PSI_PER_MINUTE)
                _PressureIncreaseCount += 1;
            else
                ResetPressureIncreaseCount();
            WriteToLog(string.Format("{0} Pressure Increase Count: {1}", GetPositiveOffVerificationLogHeader(), _PressureIncreaseCount.ToString()));
        }

        void SubscribeToRelayFlagChanged()
        {
            if (EventAggregator != null)
                EventAggregator.GetEvent<RelayFlagChangedEvent>().Subscribe(OnRelayFlagChangedCallBack);
        }

        void SubscribeToResetPositiveOffVerification()
        {
            if (EventAggregator != null)
                EventAggregator.GetEvent<ResetPositiveOffVerificationEvent>().Subscribe(OnResetPositiveOffVerificationCallBack);
        }

        void UpdateIsPressureIncreasing()
        {
            if (!GetCanCheckForPressureIncrease())
            {
                // The field is set directly rather than through InternalIsPressureIncreasing, so a
                // failed gate keeps the count and last reading. The next passing check then
                // measures from that older reading.
                _IsPressureIncreasing = false;
                return;
            }

            _IsPressureIncreasing = GetIsPressureIncreasing();
        }

        #endregion Internal Methods

        #region Private Classes

        /// <summary>
        /// A pressure sample stamped in UTC when it is built, so elapsed times are not affected by
        /// daylight-saving shifts.
        /// </summary>
        class TimeStampedPressure
        {
            internal TimeStampedPressure(double pressure)
            {
                Pressure = pressure;
                TimeStamp = DateTimeOffset.UtcNow;
            }

            internal double Pressure { get; private set; }
            internal DateTimeOffset TimeStamp { get; private set; }

            public override string ToString()
            {
                return string.Format("{0} psia, {1}", Pressure.ToString("N3"), TimeStamp.ToString());
            }
        }

        #endregion Private Classes

        #region Private Constants

        const int CS1200_STEPS_TO_CLOSE = 500;
        const int MAX_PRESSURE_INCREASE_COUNT = 4;
        const double PRESSURE_CHECK_DURATION_SECS = 60;
        const double PRESSURE_INCREASING_THRESHOLD_PSI_PER_MINUTE = 0.010;
        const double INITIAL_DELAY_SECONDS = 120;
        const double MIN_ATMOSPHERIC_PSIA_PERCENT = 0.95;

        #endregion Private Constants

        #region Private Fields

        readonly DateTime _StartTime;
        /// <summary>
        /// Total steps closed since construction or the last reset event; Reset on its own does not
        /// clear it.
        /// </summary>
        int _ActualStepsMoved = 0;
        readonly string _Filter;
        readonly E1900FlowProfessor _FlowProfessor;
        bool _IsPressureIncreasing = false;
        TimeStampedPressure _LastReading = null;
        int _PressureIncreaseCount = 0;
        bool _RelayFlag;
        readonly string _LogPath;
        bool _IsBusy;
        bool _IsInitialDelayElapsed = false;

        #endregion Private Fields
    }
}

/*
 * Measures how fast pressure changes while a channel position holds vacuum, driven tick by tick.
 * For the first 10 seconds the start pressure is refreshed while it settles. The first tick after
 * that records the start time and pressure and checks the start pressure against its maximum. The
 * step then holds for the configured minutes before recording the end data, computing the leak
 * rate and marking pass or fail. There is no timeout; the step ends only when Tick stops the
 * timer.
 */
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Core.Base;
using Norlanex.Modules.CS1200Calibration.Process.Parameters;
using Norlanex.Modules.LeakCheck.Models;
using Norlanex.Modules.LeakCheck.Process.Parameters;
using Norlanex.Modules.LeakCheck.Process.Steps.Base;
using System;
using Infrastructure = Norlanex.Infrastructure;

namespace Norlanex.Modules.LeakCheck.Process.Steps
{
    internal sealed class RunLeakCheck : LeakCheckStepBase
    {
        #region Private Fields

        private const string FAIL = "Fail";

        private const string FAIL_DETAIL_LEAK = "Max Leak Exceeded";

        private const string FAIL_DETAIL_START_PSIA = "Max Start Psia Exceeded";

        private const string PASS = "Pass";

        private const double STABILIZE_DURATION_SECS = 10;

        private bool _StartDataRecorded;

        private bool _StartPsiaChecked;

        #endregion Private Fields

        #region Internal Constructors

        internal RunLeakCheck(CoreChannelBase core, LeakCheckParameters parameters) : base(core, parameters)
        {
            IsTimeOutEnabled = false;
        }

        #endregion Internal Constructors

        #region Private Properties

        /// <summary>
        /// Hold time is measured from the end of the 10-second stabilization, so at 70 s elapsed it
        /// is 60 s. It is negative during stabilization, but Tick never reaches the hold check
        /// then.
        /// </summary>
        private TimeSpan _HoldVacuumElapsed  => Elapsed - new TimeSpan(0, 0, Convert.ToInt32(STABILIZE_DURATION_SECS));

        private Configuration.Models.LeakCheck.ILeakCheckConfiguration _LeakCheckConfiguration => Parameters.Configuration.LeakCheckConfiguration;

        #endregion Private Properties

        #region Protected Methods

        protected override bool Skip()
        {
            SetStatus("Skipping");
            return true;
        }

        protected override bool Start()
        {
            // Only eight-position channels have their current pressure position set to the item's
            // position before ticking starts.
            if (Parameters.ChannelConfiguration.IsEightPosition())
            {
                ChannelPressure.SetCurrentPosition(Parameters.LeakCheckItem.Position);
            }

            return true;
        }

        protected override void Tick()
        {
            if (GetIsStabilizing())
            {
                RunStabilization();
                return;
            }

            // These run only on the first tick after stabilization, guarded by their flags. Each
            // attempt creates a new step object, so a retry records fresh start data.
            if (_StartDataRecorded == false)
            {
                RecordStartData();
            }

            if (_StartPsiaChecked == false)
            {
                CheckStartPsia();
            }

            // A start pressure above the maximum ends the step at once, without a hold or a leak
            // rate; CheckStartPsia has already marked the item Fail and requested a retry.
            if (Parameters.IsStartPsiaAboveMax)
            {
                StopTimer();
                return;
            }

            if (GetIsHoldingVacuum())
            {
                HoldVacuum();
                return;
            }

            // Order matters: RecordResult divides by the span from StartTime to the EndTime set
            // just before it.
            RecordEndData();
            RecordResult();
            StopTimer();
        }

        protected override void OnErrorThrown(Exception ex)
        {
            base.OnErrorThrown(ex);
            SetStatus(ex.Message);
        }

        #endregion Protected Methods

        #region Private Methods

        private void CheckStartPsia()
        {
            if (GetIsStartPsiaAboveMax())
            {
                Parameters.LeakCheckItem.Result = FAIL;
                Parameters.LeakCheckItem.Detail = FAIL_DETAIL_START_PSIA;
                Parameters.IsLeakCheckRetry = true;
                SetStatus(FAIL_DETAIL_START_PSIA);
                Parameters.IsStartPsiaAboveMax = true;
            }
            else
            {
                Parameters.IsStartPsiaAboveMax = false;
            }

            _StartPsiaChecked = true;
        }

        private bool GetIsHoldingVacuum()
        {
            // With LeakCheckDurationMinutes at 5, holding lasts until 10 s + 300 s = 310 s of step
            // time.
            if (_HoldVacuumElapsed.TotalMinutes < _LeakCheckConfiguration.LeakCheckDurationMinutes)
            {
                return true;
            }

            return false;
        }

        private bool GetIsStabilizing()
        {
            if (Elapsed.TotalSeconds < STABILIZE_DURATION_SECS)
            {
                return true;
            }

            return false;
        }

        private bool GetIsStartPsiaAboveMax()
        {
            if (Parameters.LeakCheckItem.StartPressure > _LeakCheckConfiguration.MaxLeakStartPsia)
            {
                return true;
            }

            return false;
        }

        private void HoldVacuum()
        {
            // End pressure is updated on every hold tick so the shown value tracks the live
            // reading; RecordEndData then overwrites it with the final reading.
            Parameters.LeakCheckItem.EndPressure = Math.Round(Pressure, 2);
            Parameters.LeakCheckItem.Detail = $"Holding for {(_LeakCheckConfiguration.LeakCheckDurationMinutes * 60).ToString()} secs";
            SetStatus($"Holding vacuum for {_LeakCheckConfiguration.LeakCheckDurationMinutes * 60} secs - Elapsed: {_HoldVacuumElapsed.TotalSeconds.ToString("N0")} secs");
        }

        private void RecordEndData()
        {
            Parameters.LeakCheckItem.EndTime = DateTime.Now;
            Parameters.LeakCheckItem.EndPressure = Math.Round(Pressure, 2);
        }

        private void RecordFailResult()
        {
            Parameters.LeakCheckItem.Result = FAIL;
            Parameters.LeakCheckItem.Detail = FAIL_DETAIL_LEAK;
            Parameters.IsLeakCheckRetry = true;
            Parameters.IsLeakAboveMaxLeakRate = true;
            SetStatus(FAIL_DETAIL_LEAK);
        }

        private void RecordPassResult()
        {
            Parameters.LeakCheckItem.Result = PASS;
            Parameters.LeakCheckItem.Detail = "Leak Check Complete";
            // Clearing the retry flag ends the retry loop in DoNextLeakCheckItem, and the status
            // tells the user to open the canister valve.
            Parameters.IsLeakCheckRetry = false;
            Parameters.IsLeakAboveMaxLeakRate = false;
            SetStatus("Open Canister Valve");
        }

        /// <summary>
        /// Rounded to two decimals; read only when the channel uses a rotary valve.
        /// </summary>
        private double _RotaryValveVoltage => Math.Round(VoltageSensors.GetRotaryValveVoltage(Channel), 2);

        private void RecordResult()
        {
            // Example: a start of 0.50 and an end of 0.80 over 5.0 minutes gives 0.30 psi and a
            // rate of 0.06 per minute. The absolute value makes a rise and a fall count alike.
            var _Pressure = Math.Round(Math.Abs(Parameters.LeakCheckItem.StartPressure - Parameters.LeakCheckItem.EndPressure), 2);
            var _Minutes = (Parameters.LeakCheckItem.EndTime - Parameters.LeakCheckItem.StartTime).Value.TotalMinutes;
            var _LeakRate = Math.Round(_Pressure / _Minutes, 2);
            Parameters.LeakCheckItem.LeakRatePsiPerMinute = _LeakRate;

            // A rate equal to the maximum still passes; only a strictly larger rate fails.
            if (_LeakRate > _LeakCheckConfiguration.MaxLeakRatePsidPerMinute)
            {
                RecordFailResult();
                return;
            }

            RecordPassResult();
        }

        private void RecordStartData()
        {
            // The start time is taken after stabilization, so the minutes used in the leak rate
            // exclude the 10 s of settling.
            Parameters.LeakCheckItem.StartTime = DateTime.Now;
            Parameters.LeakCheckItem.StartPressure = Math.Round(Pressure, 2);

            // Channels without a rotary valve record 0 as the position voltage.
            if (Parameters.Configuration.GetChannelConfiguration(Channel).UsesRotaryValve())
            {
                Parameters.LeakCheckItem.PositionVoltage = _RotaryValveVoltage;
            }
            else
            {
                Parameters.LeakCheckItem.PositionVoltage = 0;
            }

            _StartDataRecorded = true;
        }

        private void RunStabilization()
        {
            Parameters.LeakCheckItem.Detail = "Pressure Stabilizing";
            // During settling the start pressure follows the live reading; the kept value is the
            // one RecordStartData takes on the first tick afterwards.
            Parameters.LeakCheckItem.StartPressure = Math.Round(Pressure, 2);
            SetStatus($"Waiting {STABILIZE_DURATION_SECS} secs for pressure to stabilize - Elapsed: {Elapsed.TotalSeconds.ToString("N0")} secs");
        }

        #endregion Private Methods
    }
}

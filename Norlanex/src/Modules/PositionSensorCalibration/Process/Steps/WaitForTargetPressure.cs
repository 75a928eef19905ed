/*
 * Waits until the live pressure reaches the target, or gives up if it rises too slowly. Start
 * stores the starting pressure and time. Each Tick first checks the target, and at most every 15
 * seconds of stopwatch time it computes a rise rate in psi per minute from the previous sample.
 * Once two rates are held, their average decides the outcome: either log an ETA and keep waiting,
 * or log the slow rise, set the no-flow flag from the total change since Start and stop.
 */
using System;
using System.Linq;
using Belrador.Common.Collections;
using Belrador.Common.Utils;
using Norlanex.Models.Core.Base;
using Norlanex.Modules.PositionSensorCalibration.Process.Steps.Base;
using BelradorFP.Modules.RX63N;

namespace Norlanex.Modules.PositionSensorCalibration.Process.Steps
{
    internal sealed class WaitForTargetPressure : PositionSensorCalibrationStepBase
    {
        private const double PRESSURE_READING_INTERVAL_SECS = 15;

        private readonly BelradorStopwatch _PreviousPressureTimer = new BelradorStopwatch();
        /// <summary>
        /// Holds two rates, so no decision is made until at least two 15-second intervals have
        /// passed after Start.
        /// </summary>
        private readonly FixedConcurrentQueue<double> _Readings = new FixedConcurrentQueue<double>(2);

        private double _InitialPressure;
        private double _PreviousPressure;
        private DateTime _PreviousPressureTimeStamp;
        private double _PsiPerMinuteAverage;

        public WaitForTargetPressure(CoreChannelBase core, PositionSensorCalibrationParameters parameters)
            : base(core, parameters)
        {

        }

        protected override bool Start()
        {
            SetStatusAndAddToLog($"Waiting for target of {Parameters.TargetPressure.ToString("N2")} psia...");
            _InitialPressure = FPPressure;
            _PreviousPressureTimer.Start();
            _PreviousPressureTimeStamp = DateTime.Now;
            _PreviousPressure = _InitialPressure;
            return base.Start();
        }

        protected override void Tick()
        {
            SetIsAtTargetPressure();
            if (Parameters.IsAtTargetPressure)
            {
                SetStatusAndAddToLog($"Target reached {Parameters.TargetPressure.ToString("N2")} psia");
            }
            else
            {
                var doCalc = GetCanUpdatePsiPerMinute();
                if (!doCalc)
                {
                    return;
                }
                // Restarting before the rate calculation keeps the interval gate measured from
                // this sample.
                _PreviousPressureTimer.Restart();
                UpdatePsiPerMinute();
                if (!_Readings.IsFull)
                {
                    return;
                }
                SetStatusAndAddToLog($"Avg. Psi/min: {_PsiPerMinuteAverage.ToString("N2")} Min. Allowed: {Parameters.TargetPsiPerMinute}");
                SetIsPressureIncreasing();
                if (Parameters.IsPressureIncreasing)
                {
                    // Example: target 14.5, pressure 12.5 and an average of 4 psi/min give 0.5
                    // minutes, logged as 0m 30s; Minutes drops any whole hours.
                    var totalTime = TimeSpan.FromMinutes(Math.Abs(Parameters.TargetPressure - FPPressure) / _PsiPerMinuteAverage);
                    SetStatusAndAddToLog($"ETA to {Parameters.TargetPressure.ToString("N2")} psia is {totalTime.Minutes}m {totalTime.Seconds}s");
                    return;
                }
                else
                {
                    SetStatusAndAddToLog($"Pressure not increasing quickly enough");
                    SetIsNoFlow();
                }
            }
            base.StopTimer();
        }

        private bool GetCanUpdatePsiPerMinute()
        {
            if (_PreviousPressureTimer.Elapsed.TotalSeconds < PRESSURE_READING_INTERVAL_SECS)
            {
                return false;
            }
            return true;
        }

        private bool GetIsPressureIncreasing()
        {
            // A rate equal to TargetPsiPerMinute counts as increasing.
            if (_PsiPerMinuteAverage >= Parameters.TargetPsiPerMinute)
            {
                return true;
            }
            return false;
        }

        private double GetPsiPerMinute()
        {
            // The previous pressure and time are replaced before the early returns, so each call
            // measures only the span since the last call, even when it returns 0.
            var pressure = FPPressure;
            var currentTimeStamp = DateTime.Now;
            var tempPreviousPressure = _PreviousPressure;
            var tempPreviousPressureTimeStamp = _PreviousPressureTimeStamp;
            _PreviousPressure = pressure;
            _PreviousPressureTimeStamp = currentTimeStamp;
            // A falling pressure counts as a rate of 0 rather than a negative rate, which pulls
            // the average down.
            if (tempPreviousPressure > pressure)
            {
                return 0;
            }
            var pressureDiff = Math.Abs(tempPreviousPressure - pressure);
            if (pressureDiff == 0)
            {
                return 0;
            }
            var elapsedMinutes = (currentTimeStamp - tempPreviousPressureTimeStamp).TotalMinutes;
            if (elapsedMinutes <= 0)
            {
                return 0;
            }
            // Example: 12.0 to 13.0 psia over 15 seconds is 1.0 / 0.25 = 4 psi/min.
            return (pressureDiff / elapsedMinutes);
        }

        private void SetIsAtTargetPressure()
        {
            // For an atmospheric target the threshold is 0.1% lower, so 14.5 psia counts as
            // reached from 14.4855; any other target must be met exactly or exceeded.
            var factor = 1.0;
            if (Parameters.IsTargetPressureAtmosphere)
            {
                factor = 0.999;
            }
            if (FPPressure < (Parameters.TargetPressure * factor))
            {
                Parameters.IsAtTargetPressure = false;
                return;
            }
            Parameters.IsAtTargetPressure = true;
        }

        private void SetIsNoFlow()
        {
            // Measured from the pressure stored in Start: a move from 10.00 to 10.015 psia is
            // within 0.02 and is marked no flow.
            var npDiff = Math.Abs(FPPressure - _InitialPressure);
            if (!Parameters.IsAtTargetPressure && npDiff <= 0.02)
            {
                Parameters.CurrentPositionIsNoFlow = true;
                return;
            }
            Parameters.CurrentPositionIsNoFlow = false;
        }

        private void SetIsPressureIncreasing()
        {
            Parameters.IsPressureIncreasing = GetIsPressureIncreasing();
        }

        private void UpdatePsiPerMinute()
        {
            var psiPerMinute = GetPsiPerMinute();
            _Readings.Enqueue(psiPerMinute);
            _PsiPerMinuteAverage = _Readings.Average();
        }
    }
}

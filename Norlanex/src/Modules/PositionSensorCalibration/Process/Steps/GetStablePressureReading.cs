/*
 * Averages 20 ticks of pressure readings before calibration values are derived. Each tick samples
 * the FP pressure and has every not-yet-calibrated item take its own reading. On the 20th tick the
 * FP average goes into the shared parameters, and each item averages and clears its own readings.
 * The results are logged and the timer is stopped. The item list is fixed when the step is
 * constructed, not when it starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.PositionSensorCalibration.Models;
using Norlanex.Modules.PositionSensorCalibration.Process.Steps.Base;

namespace Norlanex.Modules.PositionSensorCalibration.Process.Steps
{
    internal sealed class GetStablePressureReading : PositionSensorCalibrationStepBase
    {
        #region Constants

        private const int TOTAL_NUM_READINGS = 20;

        #endregion
        #region Fields

        private int _ReadingCount;
        private readonly List<PositionSensorCalibrationItem> _ItemsNeedingCalibration;
        private readonly List<double> _FPReadings = new List<double>();

        #endregion
        #region Constructors

        public GetStablePressureReading(Norlanex.Models.Core.Base.CoreChannelBase core,
            PositionSensorCalibrationParameters parameters) : base(core, parameters)
        {
            _ItemsNeedingCalibration = new List<PositionSensorCalibrationItem>(
                parameters.CalibrationItems.Where(q => !q.IsCalibrationDone));
        }

        #endregion
        #region Protected Methods

        protected override bool Start()
        {
            SetStatusAndAddToLog("Waiting for stable pressure reading...");
            return base.Start();
        }

        protected override void OnErrorThrown(Exception ex)
        {
            HandleStepError(ex);
        }

        protected override void Tick()
        {
            _FPReadings.Add(FPPressure);
            _ItemsNeedingCalibration.ForEach(q => q.AddPressureReading());
            _ReadingCount += 1;
            // Ticks 1 to 19 only collect readings, and the 20th tick finishes the step; the FP
            // list is never empty when averaged.
            if (_ReadingCount < TOTAL_NUM_READINGS) return;
            Parameters.FPPressureReading = _FPReadings.Average();
            // Each item's readings are cleared here, so a later run of this step starts its
            // averages fresh.
            _ItemsNeedingCalibration.ForEach(q => q.SetPressureReadingAverageAndClearReadings());
            SetStatusAndAddToLog($"FP Pressure: {Parameters.FPPressureReading.ToString("N2")} psia");
            _ItemsNeedingCalibration.ForEach(q =>
                SetStatusAndAddToLog(
                    $"Position {q.Position.GetDisplayName()} Pressure: {q.PressureReadingAverage.ToString("N2")} psia"));
            base.StopTimer();
        }

        #endregion
    }
}

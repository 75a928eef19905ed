using System;
using System.Collections.Generic;
using System.Linq;
using Norlanex.Modules.PositionSensorCalibration.Models;
using Norlanex.Modules.PositionSensorCalibration.Process.Steps.Base;

namespace Norlanex.Modules.PositionSensorCalibration.Process.Steps
{
    /// <summary>
    /// This calibration must be done before gain; otherwise psid will end up with a bias offset.
    /// This occurs at the beginning of calibration
    /// The gain calibration starts from pressure closer to 0, e.g. 6psia. Because sensor output starts off from a low negative value (e.g. -1257 or 
    /// less), right after first pressure reading we will have a decent zero reference; subtracting the initial pressure by the zero reference will result in a negative psid value.
    /// This is wrong because at most the psid should be 0. 
    /// Hence we need a way to adjust the ideal zero value to compensate for presure closer to 0 with NO psid discrepancy. 
    /// After calibration is done, we can remove the offset so that we don't throw other pressures off
    /// </summary>
    internal sealed class CheckForNegativePressureAndAdjustZero : PositionSensorCalibrationStepBase
    {
        #region Constants

        /// <summary>
        /// Number of psid readings averaged before each zero adjustment is judged.
        /// </summary>
        private const int MAX_PSID_READINGS = 4;

        #endregion
        #region Fields

        private int _ReadingsCount;
        private bool _WaitForNewZeroToApply;
        private readonly List<PositionSensorCalibrationItem> _ItemsNeedingCalibration;

        #endregion
        #region Constructors

        public CheckForNegativePressureAndAdjustZero(Norlanex.Models.Core.Base.CoreChannelBase core,
            PositionSensorCalibrationParameters parameters) : base(core, parameters)
        {
            // Only unfinished items whose sensor reads negative at construction are adjusted;
            // later items are ignored for this step.
            _ItemsNeedingCalibration = new List<PositionSensorCalibrationItem>(parameters.CalibrationItems
                .Where(q => !q.IsCalibrationDone && q.Sensor.Value < 0));
        }

        #endregion
        protected override bool Start()
        {
            SetStatusAndAddToLog("Adjusting negative pressure values...");
            _ItemsNeedingCalibration.ForEach(q => q.ResetCurrentCalibration());
            // Every item is aimed at 0 psid, the closest allowed value to the current low
            // pressure.
            _ItemsNeedingCalibration.ForEach(q => q.SetTargetPressure(0)); // 0 psi  means that after we do the shifting we still need pressure, but as close to zero as possible
            _ItemsNeedingCalibration.ForEach(q => q.SetTempStartZero());
            _ItemsNeedingCalibration.ForEach(q => q.AddPsidReading());
            return base.Start();
        }

        protected override void Tick()
        {
            // The step keeps ticking while any tracked sensor still reads negative, then records
            // the zero change and stops.
            if (_ItemsNeedingCalibration.Any(q => q.Sensor.Value < 0))
            {
                var items = _ItemsNeedingCalibration.Where(q => q.Sensor.Value < 0).ToList();
                // Ticks alternate phases: one tick applies a new zero, and the following ticks
                // gather readings taken under that zero.
                if (!_WaitForNewZeroToApply)
                {
                    items.ForEach(q => q.CalculateAndApplyNewZero());
                    _WaitForNewZeroToApply = true;
                    return;
                }

                items.ForEach(q => q.AddPsidReading());
                _ReadingsCount += 1;
                // Each adjusted zero is judged on 4 readings.
                if (_ReadingsCount < MAX_PSID_READINGS) return;

                items.ForEach(q => q.SetPsidFromTargetAverage());
                items.ForEach(q => q.RecordPsidByZeroValue()); //normally would use the average psid as the main psid but in this case we will just use the new zero value to calculate a new psid
                items.ForEach(q => q.ClearPsidReadings());
                _ReadingsCount = 0;
                _WaitForNewZeroToApply = false;
                items.ForEach(q => q.IncrementAttemptsIfNecessary());
                items.ForEach(q => q.UpdateIsCurrentCalibrationDone());
                // Once the attempts run out, the best zero seen is kept so the loop can end.
                items.ForEach(q => q.SetAndApplyZeroWithLowestPsidIfMaxAttemptsExceeded());
                items.ForEach(q => q.SetZeroCalibrationCompletedStatus());

                return;
            }
            _ItemsNeedingCalibration.ForEach(q => q.SetZeroAmountChanged());
            base.StopTimer();
        }

        protected override void OnErrorThrown(Exception ex)
        {
            HandleStepError(ex);
        }
    }
}

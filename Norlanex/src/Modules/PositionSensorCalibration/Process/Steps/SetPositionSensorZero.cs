/*
 * Runs the same round structure as the gain step but tunes a zero, and takes the target from the
 * live pressure rather than from the parameters. Start sets each item's target to the current
 * pressure, and each reading Tick sets it again before reading, so the target follows the pressure
 * as it drifts. Rounds repeat until every item reports its current calibration done.
 */
using System.Collections.Generic;
using System.Linq;
using Norlanex.Models.Core.Base;
using Norlanex.Modules.PositionSensorCalibration.Models;
using Norlanex.Modules.PositionSensorCalibration.Process.Steps.Base;
using Norlanex.Modules.PositionSensorCalibration.Views;
using BelradorFP.Modules.RX63N;

namespace Norlanex.Modules.PositionSensorCalibration.Process.Steps
{
    internal sealed class SetPositionSensorZero : PositionSensorCalibrationStepBase
    {
        private const int MAX_PSID_READINGS = 4;

        private int _ReadingsCount;
        private bool _WaitForNewZeroToApply;

        /// <summary>
        /// Snapshot at construction of items not yet marked IsCalibrationDone; later changes to
        /// that flag do not add or remove items.
        /// </summary>
        private readonly List<PositionSensorCalibrationItem> _ItemsNeedingCalibration;

        public SetPositionSensorZero(CoreChannelBase core, PositionSensorCalibrationParameters parameters)
            : base(core, parameters)
        {
            _ItemsNeedingCalibration = new List<PositionSensorCalibrationItem>(
                parameters.CalibrationItems.Where(q => !q.IsCalibrationDone));
        }

        protected override bool Start()
        {
            SetStatusAndAddToLog("Setting Position Sensor Zero...");
            _ItemsNeedingCalibration.ForEach(q => q.ResetCurrentCalibration());
            _ItemsNeedingCalibration.ForEach(q => q.SetTargetPressure(FPPressure));
            _ItemsNeedingCalibration.ForEach(q => q.SetTempStartZero());
            _ItemsNeedingCalibration.ForEach(q => q.AddPsidReading());
            return base.Start();
        }

        protected override void Tick()
        {
            // True while at least one item still needs work; it turns false once every item is
            // done, or on the first Tick if the list is empty.
            var done = _ItemsNeedingCalibration.Any(q => !q.IsCurrentCalibrationDone);
            if (done)
            {
                // Rebuilt on each Tick, but IsCurrentCalibrationDone only changes at the end of a
                // round here, so the items that got the new zero are the ones read afterwards.
                var itemsNeedingCurrentCalibration = _ItemsNeedingCalibration
                    .Where(q => !q.IsCurrentCalibrationDone)
                    .ToList();
                if (!_WaitForNewZeroToApply)
                {
                    itemsNeedingCurrentCalibration.ForEach(q => q.CalculateAndApplyNewZero());
                    _WaitForNewZeroToApply = true;
                    return;     
                }
                // Refreshing the target before each reading keeps the target at the pressure of
                // that reading rather than the pressure at Start.
                itemsNeedingCurrentCalibration.ForEach(q => q.SetTargetPressure(FPPressure));
                itemsNeedingCurrentCalibration.ForEach(q => q.AddPsidReading());
                _ReadingsCount++;
                // With MAX_PSID_READINGS at 4, the first three reading Ticks return and the fourth
                // closes the round.
                if (_ReadingsCount < MAX_PSID_READINGS)
                {
                    return;
                }
                itemsNeedingCurrentCalibration.ForEach(q => q.SetPsidFromTargetAverage());
                itemsNeedingCurrentCalibration.ForEach(q => q.RecordPsidByZeroValue());
                itemsNeedingCurrentCalibration.ForEach(q => q.ClearPsidReadings());
                _ReadingsCount = 0;
                _WaitForNewZeroToApply = false;
                itemsNeedingCurrentCalibration.ForEach(q => q.IncrementAttemptsIfNecessary());
                itemsNeedingCurrentCalibration.ForEach(q => q.UpdateIsCurrentCalibrationDone());
                itemsNeedingCurrentCalibration.ForEach(q => q.SetAndApplyZeroWithLowestPsidIfMaxAttemptsExceeded());
                itemsNeedingCurrentCalibration.ForEach(q => q.SetZeroCalibrationCompletedStatus());
            }
            else
            {
                _ItemsNeedingCalibration.ForEach(q => q.SetZeroAmountChanged());
                StopTimer();
            }
        }
    }
}

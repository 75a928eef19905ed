/*
 * Tunes a gain on each calibration item not yet calibrated, in rounds run by Tick. One Tick
 * applies a newly calculated gain and the next four each take a reading. The fourth reading Tick
 * then records the averaged reading for that gain, updates attempts and the done flag, and resets
 * for the next round. When every item is done, the gain change is recorded and the timer stops.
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
    internal sealed class SetPositionSensorGain : PositionSensorCalibrationStepBase
    {
        /// <summary>
        /// Upper limit on the target, applied in the constructor and written back to the
        /// parameters: a requested 15.2 psia becomes 14.5.
        /// </summary>
        private const double MAX_ATMOSPHERIC_PSIA = 14.5;
        private const int MAX_PSID_READINGS = 4;

        private int _ReadingsCount;
        private bool _WaitForNewGainToApply;

        /// <summary>
        /// Snapshot taken at construction; items already marked IsCalibrationDone then are never
        /// touched by this step.
        /// </summary>
        private readonly List<PositionSensorCalibrationItem> _ItemsNeedingCalibration;

        public SetPositionSensorGain(CoreChannelBase core, PositionSensorCalibrationParameters parameters)
            : base(core, parameters)
        {
            if (Parameters.TargetPressure > MAX_ATMOSPHERIC_PSIA)
            {
                Parameters.TargetPressure = MAX_ATMOSPHERIC_PSIA;
            }
            _ItemsNeedingCalibration = new List<PositionSensorCalibrationItem>(
                parameters.CalibrationItems.Where(q => !q.IsCalibrationDone));
        }

        protected override bool Start()
        {
            SetStatusAndAddToLog("Setting Position Sensor Gain...");
            SetStatusAndAddToLog($"Target is {Parameters.TargetPressure.ToString("N2")} psia");
            _ItemsNeedingCalibration.ForEach(q => q.ResetCurrentCalibration());
            _ItemsNeedingCalibration.ForEach(q => q.SetTargetPressure(Parameters.TargetPressure));
            _ItemsNeedingCalibration.ForEach(q => q.SetTempStartGain());
            _ItemsNeedingCalibration.ForEach(q => q.AddPsidReading());
            return base.Start();
        }

        protected override void Tick()
        {
            // True while at least one item still lacks its current calibration; with an empty list
            // it is false on the first Tick and the step stops at once.
            var done = _ItemsNeedingCalibration.Any(q => !q.IsCurrentCalibrationDone);
            if (done)
            {
                var itemsNeedingCurrentCalibration = _ItemsNeedingCalibration
                    .Where(q => !q.IsCurrentCalibrationDone)
                    .ToList();
                // The wait flag splits a round: one Tick applies the gain and the following Ticks
                // only read, so the readings are taken after the new gain was set.
                if (!_WaitForNewGainToApply)
                {
                    itemsNeedingCurrentCalibration.ForEach(q => q.CalculateAndApplyNewGain());
                    _WaitForNewGainToApply = true;
                    return;
                }
                itemsNeedingCurrentCalibration.ForEach(q => q.AddPsidReading());
                _ReadingsCount++;
                // Readings 1 to 3 return early and the fourth completes the round, so a round
                // spans five Ticks.
                if (_ReadingsCount < MAX_PSID_READINGS)
                {
                    return;
                }
                itemsNeedingCurrentCalibration.ForEach(q => q.SetPsidFromTargetAverage());
                itemsNeedingCurrentCalibration.ForEach(q => q.RecordPsidByGainValue());
                itemsNeedingCurrentCalibration.ForEach(q => q.ClearPsidReadings());
                _ReadingsCount = 0;
                _WaitForNewGainToApply = false;
                itemsNeedingCurrentCalibration.ForEach(q => q.IncrementAttemptsIfNecessary());
                itemsNeedingCurrentCalibration.ForEach(q => q.UpdateIsCurrentCalibrationDone());
                itemsNeedingCurrentCalibration.ForEach(q => q.SetAndApplyGainWithLowestPsidIfMaxAttemptsExceeded());
                itemsNeedingCurrentCalibration.ForEach(q => q.SetGainCalibrationCompletedStatus());
            }
            else
            {
                _ItemsNeedingCalibration.ForEach(q => q.SetGainAmountChanged());
                StopTimer();
            }
        }
    }
}

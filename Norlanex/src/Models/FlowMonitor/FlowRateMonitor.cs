/*
 * Tracks a timed sample's flow readings and decides whether the flow must be adjusted to reach a
 * target end pressure. Callers report chamber pressure through UpdateCurrentVolumeFilled and each
 * new reading through UpdateFlowRate. Each update averages the readings, projects the end pressure
 * from that average and the remaining time, computes the flow that would reach the target volume,
 * sets IsAdjustmentNeeded and CanLogFlowRates, and appends a snapshot to the shared
 * FlowRateMonitorData. Pressure and volume are linear in each other: volume is pressure over
 * atmospheric pressure times total volume. The logging and no-adjust cut-off times are derived
 * once, at construction, from the sample start and duration.
 */
using Norlanex.Modules.Sampling.Models.FlowMonitor;
using BelradorFP.Modules.FlowRate.Models;
using BelradorFP.Utils;
using Belrador.Common.Collections;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System.Linq;
using System;
using Norlanex.Modules.Sampling.Tools;

namespace Norlanex.Models.FlowMonitor
{
    /// <summary>
    /// This class was moved over from the 1900 P1 code base.
    /// </summary>
    internal class FlowRateMonitor : EventAggregatorBindableBase, IDisposable
    {
        /// <summary>
        /// Compared with _SampleCount: from the 41st UpdateFlowRate call on, flow counts as stable
        /// enough even if the stability tracker disagrees.
        /// </summary>
        private const double MAX_SAMPLE_COUNT_BEFORE_OVERRIDING_STABILITY_CHECK = 40;
        /// <summary>
        /// Capacity given to _Readings; the too-fast override waits until _Readings reports IsFull.
        /// </summary>
        private const int FLOW_RATE_READINGS_COUNT = 20;
        /// <summary>
        /// Compared with the fractional deviation of projected from target end pressure, so 0.002
        /// means 0.2%.
        /// </summary>
        private const double MAX_DEVIATION = 0.002;
        /// <summary>
        /// A projected end pressure at least 1% above target triggers the too-fast override; the
        /// same value is also the first argument to the stability tracker.
        /// </summary>
        private const double SAMPLE_TOO_FAST_OVERRIDE_THRESHOLD = 0.01;
        /// <summary>
        /// With a 60 minute sample, 60 × 0.15 = 9, so logging is forced on 9 minutes after the
        /// start, provided flow is stable.
        /// </summary>
        private const double MAX_PERCENT_OF_DURATION_ELAPSED_BEFORE_LOGGING = 0.15;
        /// <summary>
        /// Before the mandatory logging time, logging needs at least this many adjustments counted
        /// through IncrementAdjustmentCount.
        /// </summary>
        private const int NUMBER_OF_ADJUSTMENTS_BEFORE_LOGGING = 5;
        /// <summary>
        /// With a 60 minute sample, 60 × 0.98 = 58.8, so adjustments are blocked from 58.8 minutes
        /// after the start.
        /// </summary>
        private const double PERCENT_OF_DURATION_TO_START_NO_ADJUST = 0.98;
        private double _CurrentPsia;
        private FlowRateMonitorData _Data;
        private FlowRateStabilityTracker _FlowRateStabilityTracker;
        private bool _NoFlowAdjustmentOverride;
        private double? _PercentDeltaOfTargetToActual;
        private double _ProjectedEndingVolumeCC;
        private double _ProjectedEndPsia;
        private double _ProjectedVolumeFilledCC;
        private double _SampleMinutesRemaining;
        private bool _Disposed;
        private readonly FixedConcurrentQueue<double> _Readings = new FixedConcurrentQueue<double>(FLOW_RATE_READINGS_COUNT);
        /// <summary>
        /// Starts at 1 and is post-incremented when each snapshot is logged, so during the n-th
        /// UpdateFlowRate it equals n and the first logged SampleNumber is 1.
        /// </summary>
        private int _SampleCount = 1;
        /// <summary>
        /// Reason for the latest adjustment decision; copied into the logged snapshot and then
        /// reset to empty.
        /// </summary>
        private string _IsAdjustmentNeededResultDetail = string.Empty;

        public FlowRateMonitor(FlowRateMonitorParameters parameters) : base(parameters.EventAggregator)
        {
            _Data = new FlowRateMonitorData(parameters);
            // Initialize writes the cut-off times and the target volume into _Data, so
            // TargetEndVolumeML is valid only after this call.
            Initialize();
        }

        public double AdjustedFlowRate { get; private set; }
        public int AdjustmentCount { get; private set; }
        public double AverageFlowRate { get; private set; }
        public bool CanLogFlowRates { get; private set; }
        public double CurrentVolumeFilledML { get; private set; }
        public bool IsAdjustmentNeeded { get; private set; }
        public double RawAverageFlowRate { get; private set; }
        public double TargetEndPressurePsia => _Data.TargetEndPressurePsia;
        public double TargetEndVolumeML => _Data.TargetEndVolumeML;

        internal void EnableNoFlowAdjustmentOverride()
        {
            // Nothing in this class clears the flag; from now on the average is forced to zero and
            // adjustment is forced, unless the no-adjust window has begun or no target delta
            // exists.
            _NoFlowAdjustmentOverride = true;
            // Runs a full update at once with a zero reading, so the flags and the log show the
            // override without waiting for the next reading.
            UpdateFlowRate(0);
        }

        internal FlowRateMonitorData GetData() => _Data;

        /// <summary>
        /// The count only decides whether logging may begin before the mandatory logging time.
        /// </summary>
        internal void IncrementAdjustmentCount() => AdjustmentCount++;

        internal void UpdateCurrentVolumeFilled(double currentPsia)
        {
            _CurrentPsia = currentPsia;
            // Example: 7.35 psia with 14.7 psia atmosphere and 1000 mL total gives 0.5 × 1000 =
            // 500 mL; a non-positive atmosphere gives 0.
            var volume = GetCurrentPressureToAtmosphericPressureRatio(currentPsia, _Data.AtmospherePsia) * _Data.TotalVolumeML;
            // A negative pressure would give a negative volume, so it is clamped to zero.
            if (volume < 0)
            {
                volume = 0;
            }
            CurrentVolumeFilledML = volume;
        }

        internal void UpdateFlowRate(double flowRate)
        {
            var timestamp = DateTime.Now;
            // Order matters: the projection reads the RawAverageFlowRate set here, the flags read
            // the projected pressure, and the snapshot reads everything before it.
            // CurrentVolumeFilledML comes from the last UpdateCurrentVolumeFilled call, so that
            // call should come first.
            UpdateAverageFlowRate(flowRate);
            CalculateProjectedEndingPsia();
            CalculateAdjustedFlowRate();
            UpdateAdjustmentFlags();
            LogFlowRateMonitorSampleData(flowRate, timestamp);
        }

        private void CalculateAdjustedFlowRate()
        {
            // Flow needed to fill the remaining volume in the remaining time, e.g. (600 − 500) mL
            // over 10 minutes gives 10 mL per minute.
            var adjustedFlowRate = (TargetEndVolumeML - CurrentVolumeFilledML) / GetRemainingSampleTime().TotalMinutes;
            AdjustedFlowRate = adjustedFlowRate;
        }

        private void CalculateProjectedEndingPsia()
        {
            _SampleMinutesRemaining = GetRemainingSampleTime().TotalMinutes;
            // Example: 8 mL/min over 10 remaining minutes adds 80 mL to 500 mL filled, giving 580
            // mL; with 1000 mL total and 14.7 psia atmosphere that is 0.58 × 14.7 = 8.526 psia.
            _ProjectedVolumeFilledCC = RawAverageFlowRate * _SampleMinutesRemaining;
            _ProjectedEndingVolumeCC = _ProjectedVolumeFilledCC + CurrentVolumeFilledML;
            _ProjectedEndPsia = ConvertVolumeToPressure(_ProjectedEndingVolumeCC);
        }

        private double ConvertVolumeToPressure(double volumeML)
        {
            // Inverse of the pressure-to-volume ratio; a non-positive total volume gives 0 psia.
            return GetVolumeToTotalVolumeRatio(volumeML, _Data.TotalVolumeML) * _Data.AtmospherePsia;
        }

        private bool GetCanLogFlowRates()
        {
            // Stable flow, or more than 40 updates, comes first; after that, logging is allowed
            // once the mandatory time has passed or enough adjustments have been made.
            if (!GetIsFlowStableEnoughToAdjust())
            {
                return false;
            }
            if (_Data.MandatoryLoggingStartTime < DateTime.Now)
            {
                return true;
            }
            if (AdjustmentCount < NUMBER_OF_ADJUSTMENTS_BEFORE_LOGGING)
            {
                return false;
            }
            return true;
        }

        private double GetCurrentPressureToAtmosphericPressureRatio(double pressure_psia, double atmospherePressure_psia)
        {
            if (atmospherePressure_psia <= 0)
            {
                return 0;
            }
            return pressure_psia / atmospherePressure_psia;
        }

        /// <summary>
        /// NoAdjustStartTime covers the edge case where the last measurement when sampling is to much lower or higher than target pressure
        /// </summary>
        /// <param name="percentDelta"> percentDeltaOfTargetToActual </param>
        private bool GetIsAdjustmentNeeded(double? percentDelta)
        {
            // Checks run in priority order: the no-adjust window and a missing delta block even
            // the no-flow override, and the too-fast override skips the stability requirement that
            // the deviation check needs.
            if (_Data.NoAdjustStartTime < DateTime.Now)
            {
                _IsAdjustmentNeededResultDetail = "Not enough time remains to adjust (over 95% complete), prevent adjustment";
                return false;
            }
            if (percentDelta == null)
            {
                _IsAdjustmentNeededResultDetail = "No target to actual delta calculated yet, prevent adjustment.";
                return false;
            }
            if (_NoFlowAdjustmentOverride)
            {
                _IsAdjustmentNeededResultDetail = "No Flow Detected.  Forcing adjustment.";
                return true;
            }
            if (GetIsSampleTooFastOverride(percentDelta))
            {
                _IsAdjustmentNeededResultDetail = "Sample is flowing too fast, adjustment is needed";
                return true;
            }
            if (!GetIsFlowStableEnoughToAdjust())
            {
                _IsAdjustmentNeededResultDetail = "Flow Rate not yet stable, prevent adjustment.";
                return false;
            }
            // Example: 8.526 psia projected against an 8.82 psia target gives |1 − 0.9667| ≈
            // 0.033, above 0.002, so adjustment is needed.
            if (percentDelta > MAX_DEVIATION)
            {
                _IsAdjustmentNeededResultDetail = "Above max deviation from target pressure, adjustment is needed";
                return true;
            }
            _IsAdjustmentNeededResultDetail = "Sample is on target, no adjustment needed";
            return false;
        }
        
        /// <summary>
        /// After reading data is collected, if the sample is flowing too fast, override stability check and allow adjustment early.
        /// This helps to get the sample on track more quickly.
        /// </summary>
        /// <param name="percentDelta"></param>
        /// <returns></returns>
        private bool GetIsSampleTooFastOverride(double? percentDelta)
        {
            if (percentDelta == null)
            {
                return false;
            }
            // This early override is not applied until _Readings reports full.
            if (!_Readings.IsFull)
            {
                return false;
            }
            if (!GetIsFlowRateFast())
            {
                return false;
            }
            // Only projections at least 1% above target qualify; a slow flow never triggers this
            // override.
            if (percentDelta < SAMPLE_TOO_FAST_OVERRIDE_THRESHOLD)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Allow adjustment before flow has stabilized due to max sample count criteria being met.
        /// </summary>
        private bool GetIsFlowStableEnoughToAdjust()
        {
            // Since _SampleCount equals the current update number, this holds from the 41st update
            // on, whatever the tracker says.
            if (_SampleCount > MAX_SAMPLE_COUNT_BEFORE_OVERRIDING_STABILITY_CHECK)
            {
                _IsAdjustmentNeededResultDetail = "Over the max amount of readings taken before reaching stable flow, force stability override";
                return true;
            }
            if (_FlowRateStabilityTracker.IsStable)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used to ensure that the data used to calculate the ending duration is accurate. Logging data sooner may not have the same accuracy
        /// </summary>
        private DateTime GetMandatoryStartLoggingTime()
        {
            var mandatoryStartLoggingMinutes = _Data.SampleDurationMins * MAX_PERCENT_OF_DURATION_ELAPSED_BEFORE_LOGGING;
            return _Data.SampleStartTime.AddMinutes(mandatoryStartLoggingMinutes);
        }

        private DateTime GetNoAdjustStartTime()
        {
            var noAdjustMinutesElapsed = _Data.SampleDurationMins * PERCENT_OF_DURATION_TO_START_NO_ADJUST;
            return _Data.SampleStartTime.AddMinutes(noAdjustMinutesElapsed);
        }

        /// <summary>
        /// How much the target end pressure is deviating from the projected pressure
        /// </summary>
        private double? GetPercentDeltaOfTargetToActual()
        {
            try
            {
                // A fraction, not a percentage; the absolute value treats undershoot and overshoot
                // alike, and GetIsFlowRateFast tells which one it is.
                return Math.Abs(1 - (_ProjectedEndPsia / TargetEndPressurePsia));
            }
            catch { }
            return null;
        }

        private bool GetIsFlowRateFast()
        {
            if (_ProjectedEndPsia > TargetEndPressurePsia)
            {
                return true;
            }
            return false;
        }

        private TimeSpan GetRemainingSampleTime()
        {
            // Negative once SampleEndTime has passed; the projection and the adjusted rate both
            // use this live value.
            return _Data.SampleEndTime.Subtract(DateTime.Now);
        }

        private double GetTargetEndVolumeML()
        {
            // Same ratio as the current volume, e.g. 8.82 psia with 14.7 psia atmosphere and 1000
            // mL total gives 600 mL.
            var volume = GetCurrentPressureToAtmosphericPressureRatio(TargetEndPressurePsia, _Data.AtmospherePsia) * _Data.TotalVolumeML;
            if (volume < 0)
            {
                volume = 0;
            }
            return volume;
        }

        private double GetVolumeToTotalVolumeRatio(double volume_mL, double totalVolume_mL)
        {
            if (totalVolume_mL <= 0)
            {
                return 0;
            }
            return volume_mL / totalVolume_mL;
        }

        private void Initialize()
        {
            // Both cut-off times are stored in _Data, where GetIsAdjustmentNeeded and
            // GetCanLogFlowRates read them on every update.
            _Data.NoAdjustStartTime = GetNoAdjustStartTime();
            _Data.MandatoryLoggingStartTime = GetMandatoryStartLoggingTime();

            // Receives RawAverageFlowRate on each update; its IsStable gates logging and the
            // deviation check.
            _FlowRateStabilityTracker = new FlowRateStabilityTracker(
                SAMPLE_TOO_FAST_OVERRIDE_THRESHOLD, 
                0.7, 
                10);

            _Data.TargetEndVolumeML = GetTargetEndVolumeML();
        }

        private void LogFlowRateMonitorSampleData(double flowRate, DateTime timestamp)
        {
            var sampleData = new FlowRateMonitorSampleData
            {
                AdjustedFlowRate = AdjustedFlowRate,
                CurrentVolumeFilledCC = CurrentVolumeFilledML,
                FormattedAverageFlowRate = AverageFlowRate,
                SampleNumber = _SampleCount++,
                IsAdjustmentNeeded = IsAdjustmentNeeded,
                IsAdjustmentNeededResultDetail = _IsAdjustmentNeededResultDetail,
                NoFlowAdjustmentOverride = _NoFlowAdjustmentOverride,
                PercentDeltaOfTargetToActual = _PercentDeltaOfTargetToActual,
                ProjectedEndingVolumeCC = _ProjectedEndingVolumeCC,
                ProjectedEndPsia = _ProjectedEndPsia,
                ProjectedVolumeFilledCC = _ProjectedVolumeFilledCC,
                CurrentPsia = _CurrentPsia,
                RawAverageFlowRate = RawAverageFlowRate,
                RealTimeFlowRate = flowRate,
                SampleMinutesRemaining = _SampleMinutesRemaining,
                Timestamp = timestamp
            };
            // Dispose sets _Data to null, so snapshots are stored only while the monitor is not
            // disposed.
            if (_Data != null)
            {
                _Data.Samples.Add(sampleData);
            }
            // Cleared so that a reason from this update is not carried into the next snapshot.
            _IsAdjustmentNeededResultDetail = string.Empty;
        }

        private void UpdateAdjustmentFlags()
        {
            _PercentDeltaOfTargetToActual = GetPercentDeltaOfTargetToActual();
            IsAdjustmentNeeded = GetIsAdjustmentNeeded(_PercentDeltaOfTargetToActual);
        }

        private void UpdateAverageFlowRate(double flowRate)
        {
            // The average covers whatever readings _Readings holds at this moment, so early
            // updates average fewer readings.
            _Readings.Enqueue(flowRate);
            var avg = _Readings.Average();
            // Negative averages are clamped to zero, and the no-flow override then forces zero
            // whatever the readings are.
            if (avg < 0)
            {
                avg = 0;
            }
            if (_NoFlowAdjustmentOverride)
            {
                avg = 0;
            }
            RawAverageFlowRate = avg;
            // The tracker and the logging check get the same clamped value that the projection
            // uses.
            _FlowRateStabilityTracker.AddFlowRate(RawAverageFlowRate);
            AverageFlowRate = FlowRateFormatter.Format(RawAverageFlowRate, false);
            UpdateCanLogFlowRates();
        }

        private void UpdateCanLogFlowRates()
        {
            CanLogFlowRates = GetCanLogFlowRates();
        }

        ~FlowRateMonitor()
        {
            // The finalizer passes false to mark a call that did not come through Dispose.
            Dispose(false);
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            // Dispose has already released the reference, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Repeated calls return here, so disposing twice has no further effect.
            if (_Disposed)
            {
                return;
            }
            {
                _Data = null;
            }
            _Disposed = true;
        }

        #endregion
    }
}

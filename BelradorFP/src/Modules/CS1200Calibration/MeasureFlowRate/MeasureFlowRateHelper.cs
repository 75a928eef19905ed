using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace BelradorFP.Modules.CS1200Calibration.MeasureFlowRate
{
    /// <summary>
    /// Decides when a flow measurement is done. It completes when the last readings agree within
    /// sampleVariance of their average (and minMeasureDurationSecs has passed; zero or less sets no
    /// minimum). It also ends when the volume is within minMeasurePsig of atmosphere before that:
    /// the flow filled the volume too fast to measure, so the measurement is too short. After
    /// 10 min it completes with the average it has.
    /// </summary>
    public sealed class MeasureFlowRateHelper
    {
        /// <summary>
        /// Readings judged together: the last 10, 4 s at the station's 400 ms poll.
        /// </summary>
        private const int STABLE_READINGS_COUNT = 10;
        /// <summary>
        /// Longest a measurement runs, 10 min, so a flow that never settles (near zero) still ends.
        /// </summary>
        private const double MAX_MEASURE_DURATION_SECS = 10 * 60;

        private readonly Stopwatch _Stopwatch = new Stopwatch();
        private readonly Queue<double> _FlowRates = new Queue<double>();
        private readonly List<string> _DiagnosticLines = new List<string>();
        private readonly double _SampleIntervalSec;
        private readonly double _SampleVariance;
        private readonly double _MinMeasurePsig;
        private readonly double _MinMeasureDurationSecs;
        private bool _IsShortMeasureDurationWarningEnabled;

        /// <summary>
        /// A benchmark measurement starts with the short-duration warning off.
        /// </summary>
        public MeasureFlowRateHelper(double sampleIntervalSec, double sampleVariance, double minMeasurePsig, double minMeasureDurationSecs, bool isFlowRateBenchMark)
        {
            _SampleIntervalSec = sampleIntervalSec;
            _SampleVariance = sampleVariance;
            _MinMeasurePsig = minMeasurePsig;
            _MinMeasureDurationSecs = minMeasureDurationSecs;
            _IsShortMeasureDurationWarningEnabled = !isFlowRateBenchMark;
        }

        /// <summary>
        /// Average of the readings judged (cc/min).
        /// </summary>
        public double AverageFlowRate { get; private set; }

        public bool IsMeasureDurationTooShort { get; private set; }

        public string Status { get; private set; } = string.Empty;

        public void DisableShortMeasureDurationWarning() => _IsShortMeasureDurationWarningEnabled = false;

        public void EnableShortMeasureDurationWarning() => _IsShortMeasureDurationWarningEnabled = true;

        public void StartTimer()
        {
            _FlowRates.Clear();
            _DiagnosticLines.Clear();
            AverageFlowRate = 0;
            IsMeasureDurationTooShort = false;
            Status = "Measuring flow rate...";
            _Stopwatch.Restart();
        }

        /// <summary>
        /// Takes each reading: gauge pressure, the calculated flow rate (null until the calculator
        /// has one) and the raw count, which goes to the diagnostic data.
        /// </summary>
        public bool GetIsCompleted(double psigPressure, double? calculatedFlowRate, int dac)
        {
            var elapsed = _Stopwatch.Elapsed.TotalSeconds;
            _DiagnosticLines.Add($"{elapsed:F1},{psigPressure:F4},{calculatedFlowRate?.ToString("F4") ?? "-"},{dac}");

            if (calculatedFlowRate.HasValue)
            {
                _FlowRates.Enqueue(calculatedFlowRate.Value);
                if (_FlowRates.Count > STABLE_READINGS_COUNT)
                {
                    _FlowRates.Dequeue();
                }

                AverageFlowRate = _FlowRates.Average();
            }

            if ((GetIsStable() && elapsed >= _MinMeasureDurationSecs) || elapsed >= MAX_MEASURE_DURATION_SECS)
            {
                Status = $"Flow rate measured: {AverageFlowRate:N2} cc/min";
                return true;
            }

            if (Math.Abs(psigPressure) < _MinMeasurePsig)
            {
                IsMeasureDurationTooShort = true;
                Status = _IsShortMeasureDurationWarningEnabled
                    ? "Measure duration too short: the flow rate is too fast to measure"
                    : $"Pressure limit reached, flow rate: {AverageFlowRate:N2} cc/min";
                return true;
            }

            Status = $"Measuring flow rate: {elapsed:N0} secs";
            return false;
        }

        /// <summary>
        /// Settings and every reading (seconds, psig, cc/min, count), one per line.
        /// </summary>
        public string GetDiagnosticData()
        {
            var text = new StringBuilder();
            text.AppendLine($"Sample Interval Secs: {_SampleIntervalSec}, Sample Variance: {_SampleVariance}, Min Measure Psig: {_MinMeasurePsig}, Min Measure Duration Secs: {_MinMeasureDurationSecs}");
            text.AppendLine($"Average Flow Rate: {AverageFlowRate}, Measure Duration Too Short: {IsMeasureDurationTooShort}");
            text.AppendLine("Secs,Psig,FlowRate,DAC");
            _DiagnosticLines.ForEach(q => text.AppendLine(q));
            return text.ToString();
        }

        private bool GetIsStable()
        {
            if (_FlowRates.Count < STABLE_READINGS_COUNT)
            {
                return false;
            }

            return _FlowRates.Max() - _FlowRates.Min() <= _SampleVariance * Math.Abs(AverageFlowRate);
        }
    }
}

using System;
using System.Diagnostics;

namespace BelradorFP.Modules.CS1200Calibration.MeasureFlowRate
{
    /// <summary>
    /// Waits for the flow to settle before a measurement, counted from the first check: 5 s, none
    /// for a benchmark. The wait ends sooner once the pressure has risen to maxMeasurePsia, so a
    /// fast flow is measured before it fills the volume.
    /// </summary>
    public sealed class WaitToMeasureHelper
    {
        private const double SETTLE_SECS = 5;

        private readonly Stopwatch _Stopwatch = new Stopwatch();
        private readonly double _SettleSecs;
        private readonly double _MaxMeasurePsia;

        public WaitToMeasureHelper(bool isFlowRateBenchMark, double maxMeasurePsia)
        {
            _SettleSecs = isFlowRateBenchMark ? 0 : SETTLE_SECS;
            _MaxMeasurePsia = maxMeasurePsia;
        }

        public string Status { get; private set; } = string.Empty;

        /// <summary>
        /// Takes the pressure of the volume (psia).
        /// </summary>
        public bool GetIsCompleted(double psia)
        {
            if (!_Stopwatch.IsRunning)
            {
                _Stopwatch.Start();
            }

            var remaining = psia >= _MaxMeasurePsia ? 0 : Math.Max(0, _SettleSecs - _Stopwatch.Elapsed.TotalSeconds);
            Status = $"Waiting {remaining:N0} secs for the flow to settle before measuring";
            return remaining <= 0;
        }
    }
}

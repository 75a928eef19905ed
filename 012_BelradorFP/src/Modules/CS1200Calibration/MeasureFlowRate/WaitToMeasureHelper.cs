using System;
using System.Diagnostics;

namespace BelradorFP.Modules.CS1200Calibration.MeasureFlowRate
{
    /// <summary>
    /// Waits for the flow to settle before a measurement, counted from the first check. The wait is
    /// written nowhere; 5 s is the settle wait the station uses before its end-pressure reading.
    /// The helper has no pressure input: the caller checks its own reading against its limit.
    /// </summary>
    public sealed class WaitToMeasureHelper
    {
        private const double SETTLE_SECS = 5;

        private readonly Stopwatch _Stopwatch = new Stopwatch();

        public WaitToMeasureHelper(bool isFlowRateBenchMark, double maxMeasurePsia)
        {
        }

        public string Status { get; private set; } = string.Empty;

        public bool GetIsCompleted()
        {
            if (!_Stopwatch.IsRunning)
            {
                _Stopwatch.Start();
            }

            var remaining = Math.Max(0, SETTLE_SECS - _Stopwatch.Elapsed.TotalSeconds);
            Status = $"Waiting {remaining:N0} secs for the flow to settle before measuring";
            return remaining <= 0;
        }
    }
}

using System;
using System.Diagnostics;

namespace BelradorFP.Modules.CS1200Calibration.Evacuation
{
    /// <summary>
    /// Times evacuation attempts: an attempt succeeds as soon as the vacuum reaches the 20 inHg
    /// target and fails when its duration passes first. The caller opens and closes the valve and
    /// starts the next attempt; once maxAttempts have run no further attempt starts.
    /// </summary>
    public sealed class EvacuateCS1200Helper
    {
        /// <summary>
        /// Vacuum (inHg) an attempt must reach.
        /// </summary>
        private const double TARGET_INHG = 20;

        private readonly Stopwatch _Stopwatch = new Stopwatch();
        private readonly bool _IsTestMode;
        private readonly double _MaxAttempts;
        private int _Attempts;

        /// <summary>
        /// In test mode (no vacuum source) the target counts as reached; every caller passes false.
        /// </summary>
        public EvacuateCS1200Helper(double evacuationDurationSecs, bool isTestMode, double maxAttempts)
        {
            EvacuationDurationSecs = evacuationDurationSecs;
            _IsTestMode = isTestMode;
            _MaxAttempts = maxAttempts;
        }

        public double EvacuationDurationSecs { get; }

        public double ElapsedSeconds => _Stopwatch.Elapsed.TotalSeconds;

        public bool IsEvacuating { get; private set; }

        public bool Success { get; private set; }

        public void StartEvacuation()
        {
            Success = false;
            IsEvacuating = _Attempts < _MaxAttempts;

            if (IsEvacuating)
            {
                _Attempts++;
                _Stopwatch.Restart();
            }
        }

        /// <summary>
        /// Takes the vacuum in inHg; the sign is ignored, so gauge readings (negative) serve too.
        /// </summary>
        public void MonitorEvacuation(double inHgVacuum)
        {
            if (!IsEvacuating)
            {
                return;
            }

            Success = _IsTestMode || Math.Abs(inHgVacuum) >= TARGET_INHG;

            if (Success || ElapsedSeconds >= EvacuationDurationSecs)
            {
                IsEvacuating = false;
                _Stopwatch.Stop();
            }
        }
    }
}

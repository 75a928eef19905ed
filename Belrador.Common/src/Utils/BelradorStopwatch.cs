/*
 * Records start and stop as UTC DateTimeOffset values and derives elapsed time from them. A null
 * StartTime means the watch was never started, and a null StopTime after a start means it is
 * running.
 */
using System;

namespace Belrador.Common.Utils
{
    public sealed class BelradorStopwatch
    {
        public BelradorStopwatch()
        {
            Reset();
        }

        public DateTimeOffset? StartTime { get; private set; }
        public DateTimeOffset? StopTime { get; private set; }

        public TimeSpan Elapsed
        {
            get
            {
                // While running, the span grows with the clock. Once stopped it stays at StopTime
                // minus StartTime, and after Reset both sides read the clock, giving about zero.
                if (IsRunning)
                    return (DateTimeOffset.UtcNow - (StartTime ?? DateTimeOffset.UtcNow));

                return (StopTime ?? DateTimeOffset.UtcNow) - (StartTime ?? DateTimeOffset.UtcNow);
            }
        }

        public void RestartIfNotRunning()
        {
            if (!IsRunning)
                Restart();
        }

        public void StartIfNotRunning()
        {
            if (!IsRunning)
                Start();
        }

        public bool IsRunning => StartTime.HasValue && !StopTime.HasValue;

        public void Reset()
        {
            StartTime = null;
            StopTime = null;
        }

        public void Restart()
        {
            Reset();
            Start();
        }

        /// <summary>
        /// Calling Start on a running watch moves StartTime to now and drops the time already
        /// counted; StartIfNotRunning avoids that.
        /// </summary>
        public void Start()
        {
            StartTime = DateTimeOffset.UtcNow;
            StopTime = null;
        }

        public void Stop()
        {
            StopTime = DateTimeOffset.UtcNow;
        }
    }
}

/*
 * Samples machine CPU use and available memory on a thread-pool timer and appends one line per
 * tick to a log file. The constructor only sets up the file writer, and nothing is logged until
 * StartLogging creates the timer. Dispose stops the timer and releases the counters.
 */
using System;
using System.Threading;

namespace Belrador.Common.Utils.PerformanceMonitoring
{
    public sealed class PerformanceLogger : IDisposable
    {
        private PerformanceMonitor _PerformanceMonitor = new PerformanceMonitor();
        private PerformanceLogHelper _PerformanceLogHelper;

        private Timer _PerformanceMonitorTmr;

        private bool _Working;
        private bool _Disposed;

        public PerformanceLogger(string logPath)
        {
            _PerformanceLogHelper = new PerformanceLogHelper(logPath);
        }

        public void StartLogging(int dueTimeMS, int intervalMS)
        {
            _PerformanceMonitorTmr = new Timer(PerformanceMonitoringCallBack, new AutoResetEvent(false), dueTimeMS, intervalMS);
        }

        private void PerformanceMonitoringCallBack(object state)
        {
            // A tick that fires while the previous one is still writing is skipped rather than
            // queued, so slow file writes do not stack up callbacks.
            if (_Working)
                return;

            _Working = true;

            // Produces lines such as "<local time> - CPU%: 12.5% | Memory Available: 2048 MB". A
            // failed counter read shows as -99.
            string log_line = string.Format("{0} - CPU%: {1:N1}% | Memory Available: {2} MB", DateTime.Now.ToString(), _PerformanceMonitor.GetTotalPercentProcessorTime(), _PerformanceMonitor.GetAvailableMemoryMBytes());

            _PerformanceLogHelper.PrintOutToLog(log_line);

            _Working = false;
        }

        ~PerformanceLogger()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_Disposed)
                return;

            if (disposing)
            {
                // Free any other managed objects here.
                _PerformanceMonitor.Dispose();
                _PerformanceMonitorTmr?.Dispose();
            }

            _Disposed = true;
        }
    }
}

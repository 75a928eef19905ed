/*
 * Wraps two Windows performance counters, total processor use and available physical memory, and
 * reads them on demand. Each read returns -99 instead of throwing when the counter fails, so
 * callers can treat negative values as missing.
 */
using System;
using System.Diagnostics;

namespace Belrador.Common.Utils.PerformanceMonitoring
{
    public class PerformanceMonitor : IDisposable
    {
        private PerformanceCounter _CPUCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
        private PerformanceCounter _MemCounter = new PerformanceCounter("Memory", "Available MBytes");
        private bool _Disposed;

        public float GetAvailableMemoryMBytes()
        {
            try
            {
                return _MemCounter.NextValue();
            }
            catch (Exception)
            {
            }
            return -99F;
        }

        public float GetTotalPercentProcessorTime()
        {
            try
            {
                // % Processor Time is a rate counter: NextValue compares against the previous
                // sample, so the first call returns 0 and later calls give the load since the last
                // call.
                return _CPUCounter.NextValue();
            }
            catch (Exception)
            {
            }
            return -99F;
        }

        ~PerformanceMonitor()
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
                _CPUCounter.Dispose();
                _MemCounter.Dispose();
            }

            _Disposed = true;
        }
    }
}

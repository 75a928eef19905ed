/*
 * Starts an external watchdog executable if none is running, and can stop it or raise its
 * priority. Running state and the process to act on come from matching process names, while the
 * executable to launch is chosen from fixed paths. Each method returns quietly when no process or
 * executable is found.
 */
using Belrador.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;


namespace Norlanex.Infrastructure.Utils.WatchDog
{
    using Process = System.Diagnostics.Process;

    /// <summary>
    /// Looks for the watchdog by a process name containing "MineRa", whichever path it was
    /// launched from.
    /// </summary>
    internal class WatchDogServiceHelper : IDisposable
    {
        private const string PROCESS_NAME_ABSOLUTE_DEBUG = @"C:\ws\Norlanex\Norlanex-1.2\MineRa\bin\Debug\MineRa.exe";
        private const string PROCESS_NAME_ABSOLUTE_RELEASE = @"C:\ws\Norlanex\Norlanex-1.2\MineRa\bin\Release\MineRa.exe";
        private const string PROCESS_NAME_RELATIVE = @"MineRa.exe";

        private bool _Disposed;

        internal WatchDogServiceHelper()
        {
        }

        internal void StartWatchDogService()
        {
            // Returns without launching whenever a process with a matching name exists, wherever
            // it was started from.
            if (GetIsWatchDogRunning())
            {
                return;
            }

            // Disposing the Process component only releases its handle; the started watchdog keeps
            // running.
            using (var watchDogProcess = new Process())
            {
                var processPath = GetProcessPath();

                if (processPath == null)
                {
                    return;
                }

                try
                {
                    watchDogProcess.StartInfo = new ProcessStartInfo(processPath);
                }
                catch
                {
                    Trace.WriteLine($"{DateTime.Now.ToString()} - Could not find watchdog process location");
                    return;
                }

                Trace.WriteLine("Starting the WatchDog service...");

                try
                {
                    watchDogProcess.Start();
                    Trace.WriteLine("WatchDog started at " + watchDogProcess.StartTime);
                }
                catch (Exception)
                {
                    Trace.WriteLine("Could not start WatchDog process...");
                    return;
                }
            }
        }

        internal void StopWatchDogService()
        {
            var process = GetWatchDogProcess();

            if (process == null)
            {
                return;
            }

            // The stop time is traced before Kill, and a failed Kill is ignored.
            try
            {
                Trace.WriteLine("WatchDog stopped at " + DateTime.Now.ToString());
                process.Kill();
            }
            catch
            {
            }
        }

        private bool GetIsWatchDogRunning()
        {
            try
            {
                // ProcessName excludes the .exe extension, and Contains compares case-sensitively.
                // An error while listing processes counts as not running.
                return Process.GetProcesses().Any(x => x.ProcessName.Contains("MineRa"));
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// File.Exists on the bare file name resolves against the current working directory. A copy
        /// there is preferred, then the release-build path, then the debug-build path.
        /// </summary>
        private string GetProcessPath()
        {
            if (File.Exists(PROCESS_NAME_RELATIVE))
            {
                return PROCESS_NAME_RELATIVE;
            }

            if (File.Exists(PROCESS_NAME_ABSOLUTE_RELEASE))
            {
                return PROCESS_NAME_ABSOLUTE_RELEASE;
            }

            if (File.Exists(PROCESS_NAME_ABSOLUTE_DEBUG))
            {
                return PROCESS_NAME_ABSOLUTE_DEBUG;
            }

            return null;
        }

        /// <summary>
        /// Returns the first process whose name contains "MineRa"; when several match,
        /// which one comes first is not controlled here.
        /// </summary>
        private Process GetWatchDogProcess()
        {
            if (!GetIsWatchDogRunning())
            {
                return null;
            }

            return Process.GetProcesses().FirstOrDefault(x => x.ProcessName.Contains("MineRa"));
        }

        internal void SetWatchDogToHighPriority()
        {
            var process = GetWatchDogProcess();

            if (process == null)
            {
                return;
            }

            try
            {
                // Setting PriorityClass can fail, for example without access rights or after the
                // process has exited; the error is logged.
                process.PriorityClass = ProcessPriorityClass.High;
                Trace.WriteLine($"{DateTime.Now.ToString()} - Watchdog Priority Set to {process.PriorityClass.ToString()}");
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Directories.Paths.Current.Logs, ex);
            }
        }

        ~WatchDogServiceHelper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only a flag is kept here; the class holds no handles of its own to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            _Disposed = true;
        }
    }
}

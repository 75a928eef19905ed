/*
 * Appends text lines to one log file for the performance logger. The file is opened and closed on
 * each write, so nothing is held open between calls.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Belrador.Common.Utils.PerformanceMonitoring
{
    internal class PerformanceLogHelper
    {
        private string _LogPath;

        internal PerformanceLogHelper(string logPath)
        {
            if (string.IsNullOrWhiteSpace(logPath))
                throw new ArgumentNullException("Log path must have a value");

            _LogPath = logPath;
        }

        internal void PrintOutToLog(string line)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(_LogPath, true))
                {
                    sw.WriteLine(line);
                }
            }
            catch (Exception ex)
            {
                // Write failures, such as a locked file or a missing folder, go to Trace and are
                // swallowed, so a logging problem does not reach the caller.
                Trace.WriteLine(ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }
        }
    }
}

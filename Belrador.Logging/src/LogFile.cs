using System;
using System.Collections.Generic;
using System.IO;

namespace Belrador.Logging
{
    /// <summary>
    /// Appends or writes lines to a log file, creating its folder first. A log that cannot be
    /// written must never take the caller down, so failures are reported to the trace only.
    /// </summary>
    internal static class LogFile
    {
        private static readonly object _Lock = new object();

        internal static bool Write(string filePath, IEnumerable<string> lines, bool append)
        {
            if (string.IsNullOrEmpty(filePath)) return false;
            try
            {
                lock (_Lock)
                {
                    var directory = Path.GetDirectoryName(filePath);
                    if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
                    using (var writer = new StreamWriter(filePath, append))
                        foreach (var line in lines) writer.WriteLine(line);
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Log file {filePath} could not be written: {ex.Message}");
                return false;
            }
        }

        internal static string Describe(Exception ex)
        {
            return ex == null ? string.Empty : $"{ex.GetType().FullName}: {ex.Message}{Environment.NewLine}{ex.StackTrace}";
        }
    }
}

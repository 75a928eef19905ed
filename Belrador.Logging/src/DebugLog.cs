using System;
using System.IO;

namespace Belrador.Logging
{
    /// <summary>
    /// Debug log: each entry is appended, with the time, to "&lt;fileName&gt;DebugLog.txt" in the given
    /// log folder. A first argument that already names a .txt file is used as the file itself.
    /// </summary>
    public static class DebugLog
    {
        public static void WriteToLog(string directory, Exception ex)
        {
            WriteToLog(directory, ex, string.Empty);
        }

        public static void WriteToLog(string directory, Exception ex, string fileName)
        {
            WriteToLog(directory, LogFile.Describe(ex), fileName, false);
        }

        public static void WriteToLog(string directory, string message, string fileName)
        {
            WriteToLog(directory, message, fileName, false);
        }

        public static void WriteToLog(string directory, string message, string fileName, bool traceOutput)
        {
            if (traceOutput) System.Diagnostics.Trace.WriteLine(message);
            LogFile.Write(GetLogPath(directory, fileName), new[] { $"{DateTime.Now}: {message}" }, true);
        }

        internal static string GetLogPath(string directory, string fileName)
        {
            if (string.IsNullOrEmpty(directory)) return null;
            if (Path.GetExtension(directory).Equals(".txt", StringComparison.OrdinalIgnoreCase)) return directory;
            return Path.Combine(directory, $"{fileName}DebugLog.txt");
        }
    }
}

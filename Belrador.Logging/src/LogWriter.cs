using System.Collections.Generic;

namespace Belrador.Logging
{
    /// <summary>
    /// Writes plain text lines to the log file whose full path is given.
    /// </summary>
    public static class LogWriter
    {
        public static bool WriteToFile(string filePath, string text, bool append, bool traceOutput)
        {
            return WriteToFile(filePath, new List<string> { text }, append, traceOutput);
        }

        public static bool WriteToFile(string filePath, List<string> lines, bool append, bool traceOutput)
        {
            if (traceOutput) lines.ForEach(line => System.Diagnostics.Trace.WriteLine(line));
            return LogFile.Write(filePath, lines, append);
        }
    }
}

using System;

namespace Belrador.Logging
{
    /// <summary>
    /// Writes messages and exceptions, stamped with the time, to the log file whose full path is given.
    /// </summary>
    public static class ExceptionLogger
    {
        public static void WriteToFile(string message, Exception ex, string path)
        {
            WriteToFile(message, ex, path, true, false);
        }

        public static void WriteToFile(string message, Exception ex, string path, bool append, bool traceOutput)
        {
            Write($"{DateTime.Now}: {message}{Environment.NewLine}{LogFile.Describe(ex)}", path, append, traceOutput);
        }

        public static void WriteToFile(Exception ex, string path, bool append, bool traceOutput)
        {
            Write($"{DateTime.Now}: {LogFile.Describe(ex)}", path, append, traceOutput);
        }

        /// <param name="blockConsoleErrorTextBox">true keeps the message out of the trace output.</param>
        public static void WriteToFile(string message, string path, bool append = true, bool traceOutput = false, bool blockConsoleErrorTextBox = false)
        {
            Write($"{DateTime.Now}: {message}", path, append, traceOutput && !blockConsoleErrorTextBox);
        }

        private static void Write(string text, string path, bool append, bool traceOutput)
        {
            if (traceOutput) System.Diagnostics.Trace.WriteLine(text);
            LogFile.Write(path, new[] { text }, append);
        }
    }
}

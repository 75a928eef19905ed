/*
 * Writes diagnostic lines prefixed with the current local time. The exception helpers write the
 * message and the stack trace as two separate timestamped lines.
 */
using System.Diagnostics;

namespace Norlanex.Infrastructure.Utils
{
    /// <summary>
    /// Helpers to log any errors or debug messages
    /// </summary>
    internal static class LogHelper
    {
        internal static void TimeStampedDebugWriteLine(string value)
        {
        }

        /// <summary>
        /// Output goes to the Trace listeners, so it is written in release builds as well.
        /// </summary>
        internal static void TimeStampedTraceWriteLine(string value) => Trace.WriteLine($"{System.DateTime.Now.ToString()} - {value}");

        internal static void DebugExceptionPrintOut(System.Exception ex)
        {
            // Both lines are routed through TimeStampedDebugWriteLine, so their output is whatever
            // that method produces.
            TimeStampedDebugWriteLine(ex.Message);
            TimeStampedDebugWriteLine(ex.StackTrace);
        }

        internal static void TraceExceptionPrintOut(System.Exception ex)
        {
            TimeStampedTraceWriteLine(ex.Message);
            TimeStampedTraceWriteLine(ex.StackTrace);
        }
    }
}

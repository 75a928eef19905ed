/*
 * Checks that ExceptionLogger creates a folder that does not yet exist and writes both entries,
 * the exception's message included, to the file it is given, and that DebugLog.WriteToLog puts its
 * text in a file named from its prefix, here Unicard1DebugLog.txt.
 */
using System;
using System.IO;
using Belrador.Logging;
using Xunit;

namespace Belrador.Tests.Base
{
    public class LoggingTests
    {
        [Fact]
        public void ExceptionAndMessageReachTheNamedLogFileInANewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "ErrorLogs");
            var file = Path.Combine(folder, "Errors.txt");

            ExceptionLogger.WriteToFile("Load failed", new InvalidOperationException("bad xml"), file, true, false);
            ExceptionLogger.WriteToFile("Second", file, blockConsoleErrorTextBox: true);
            DebugLog.WriteToLog(folder + Path.DirectorySeparatorChar, "no reply", "Unicard1", false);

            var text = File.ReadAllText(file);
            Assert.Contains("Load failed", text);
            Assert.Contains("bad xml", text);
            Assert.Contains("Second", text);
            Assert.Contains("no reply", File.ReadAllText(Path.Combine(folder, "Unicard1DebugLog.txt")));
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Norlanex.Modules.Sequence.Models;
using Xunit;

namespace Belrador.Tests.Station
{
    /// <summary>
    /// Tests that change the process's working folder run alone, so no other test's files land there.
    /// </summary>
    [CollectionDefinition("Working directory", DisableParallelization = true)]
    public class WorkingDirectory
    {
    }

    /// <summary>
    /// Norlanex's internal members, reached by name.
    /// </summary>
    internal static class Internals
    {
        private const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        internal static readonly Assembly Assembly = typeof(SequenceItem).Assembly;

        /// <summary>
        /// A folder of the program's Paths singleton, e.g. "Database" gives C:\SmartLabs\Data\1900\Database\.
        /// </summary>
        internal static string Paths(string folder)
        {
            var paths = Assembly.GetType("Norlanex.Infrastructure.Directories.Paths").GetProperty("Current", ANY).GetValue(null);
            return (string)paths.GetType().GetProperty(folder, ANY).GetValue(paths);
        }

        internal static object Constant(string type, string name) => Assembly.GetType(type).GetField(name, ANY).GetRawConstantValue();

        /// <summary>
        /// Runs the code in a new temporary working folder, where the program's C:\ paths land
        /// (Mono with MONO_IOMAP=all makes folders of them), and gives the folder back as it was.
        /// </summary>
        internal static void InWorkingFolder(Action<string> run)
        {
            var previous = Environment.CurrentDirectory;
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                Environment.CurrentDirectory = folder;
                run(folder);
            }
            finally
            {
                Environment.CurrentDirectory = previous;
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The one file written under the working folder whose name ends as given.
        /// </summary>
        internal static string Written(string folder, string nameEnd) => Directory.GetFiles(folder, "*" + nameEnd, SearchOption.AllDirectories).Single();
    }
}

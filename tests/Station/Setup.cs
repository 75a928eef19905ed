using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Belrador.Common.Enums;
using BelradorFP.Enums;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Sequence.Models;
using Xunit;

namespace Belrador.Tests.Station
{
    /// <summary>
    /// One channel's settings as the configuration file holds them. The program's
    /// ChannelConfiguration asks WPF for design mode when built, so the jobs get these instead.
    /// </summary>
    public sealed class ChannelSetup : IChannelConfiguration
    {
        public double AutoSampleIntervalDuration { get; set; }
        public UnitOfTime AutoSampleIntervalUnitOfTime { get; set; }
        public DateTime AutoSampleStartTime { get; set; }
        public double CalibratedFlowRateCCMin { get; set; }
        public Channel Channel { get; set; }
        public int MaxStepPosition { get; set; }
        public double CustomSampleVolumeML { get; set; }
        public double CustomTargetVacuumRemainingInHg { get; set; }
        public int DefaultSampleDurationMins { get; set; } = 60;
        public EndPressureTargets EndPressureTarget { get; set; }
        public double FlowRangeMax { get; set; }
        public double FlowRangeMin { get; set; }
        public bool EnableContinuousSampling { get; set; }
        public string FormattedCalibratedFlowRate { get; set; }
        public bool IsAutoSampleIntervalEnabled { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool IsGrabSampleModeEnabled { get; set; }
        public bool IsVerifyPositiveOffEnabled { get; set; }
        public double MaxAllowedStartPsia { get; set; } = 15;
        public double MaxEndPsia { get; set; }
        public double MinEndPsia { get; set; }
        public NumberOfPositions NumberOfPositions { get; set; } = NumberOfPositions.One;
        public double PostFlushDurationMins { get; set; }
        public double PreFlushDurationMins { get; set; }
        public RestrictorTypes Restrictor { get; set; }
        public VolumeTypes SampleVolume { get; set; } = VolumeTypes.Canister6L;
        public bool StopSampleAtTargetPressure { get; set; }
        public double TargetEndPsia { get; set; }
        public TargetVacuumTypes TargetVacuumValue { get; set; }
        public bool UsesPositionPressureSensors => ChannelConfigurationExtensions.UsesPositionPressureSensors(this);
        public bool UsesRotaryValve => ChannelConfigurationExtensions.UsesRotaryValve(this);
    }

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

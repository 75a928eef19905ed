/*
 * Checks the hourly CSV export and the XML files of data-log entries and sequence rows. Completed
 * builds a fully set entry whose name holds quotes and a comma, and Log pairs it with a nearly
 * empty aborted entry. The export test builds the report as the helper's header constant followed
 * by each entry's ConvertToCSVString. It checks the quoting and the column count, then writes the
 * report twice into a working folder and compares the file with the last report. The file test
 * round-trips entries and a queued row through XmlSerializer and compares what comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BelradorFP.Enums;
using BelradorFP.Utils;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.DataLog.Models;
using Norlanex.Modules.Sequence.Models;
using Xunit;

namespace Belrador.Tests.Station
{
    /// <summary>
    /// Data log job: its entries and the hourly CSV export, as CSVExportHelper joins them (its
    /// ExportToDisk copies the log through DataLogModel's constructor and collection lock, both
    /// WPF's). The data dump is DataLoggerTests'.
    /// </summary>
    [Collection("Working directory")]
    public class DataLogTests
    {
        /// <summary>
        /// A fixed start keeps the times written to CSV and XML the same on every run.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 5, 1, 8, 0, 0);

        private static DataLogItem Completed() => new DataLogItem
        {
            Channel = Channel.One, Position = ChannelPosition.Seven, CanisterId = "CAN-7", Name = "Roof \"A\", north",
            ChannelState = ChannelStatus.Completed, StartTime = Start, EndTime = Start.AddHours(1), Duration = TimeSpan.FromHours(1),
            StartPsia = 1, MidPsia = 7, EndPsia = 12, AvgFlowRate = 83, MinFlowRate = 80, MaxFlowRate = 85,
            Restrictor = RestrictorTypes.Coarse, SampleDurationMinutes = 60,
            LastAdjustmentTime = new DateTimeOffset(Start.AddMinutes(50), TimeSpan.FromHours(-5)), LastAdjustmentTimeBetweenAdjustments = TimeSpan.FromSeconds(90)
        };

        private static List<DataLogItem> Log() => new List<DataLogItem>
        {
            Completed(),
            new DataLogItem { Channel = Channel.Two, Position = ChannelPosition.One, ChannelState = ChannelStatus.Aborted }
        };

        [Fact]
        public void EntriesAreExportedEveryHourAsTheCsvReport()
        {
            // Configuration.SetDefaultValues: the export goes to the database folder as Reports.csv.
            var path = Internals.Paths("Database") + "Reports.csv";
            var header = (string)Internals.Constant("Norlanex.Infrastructure.Utils.CSVExportHelper", "CSV_HEADERS");
            var log = Log();
            // This is a function rather than a list, so each call rebuilds the report from the log
            // as it stands then. That includes the row added between the two writes.
            Func<List<string>> report = () => new[] { header }.Concat(log.Select(q => q.ConvertToCSVString())).ToList();

            Assert.Equal(@"C:\SmartLabs\Data\1900\Database\Reports.csv", path);
            // Every field is quoted and inner quotes are doubled: Roof "A", north becomes "Roof
            // ""A"", north".
            Assert.StartsWith("\"1\",\"7\",\"CAN-7\",\"Roof \"\"A\"\", north\",\"Completed\",", report()[1]);
            Assert.EndsWith(",\"01:00:00\",\"1\",\"7\",\"12\",\"83\",\"80\",\"85\"", report()[1]);
            // Unset values are written as empty quoted fields, fourteen fields in all for the
            // aborted entry.
            Assert.Equal("\"2\",\"1\",\"\",\"\",\"Aborted\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\"", report()[2]);
            // Splitting on commas counts columns only for a row with no comma inside a field. That
            // is why the aborted row, not the completed one, is compared with the header.
            Assert.Equal(header.Split(',').Length, report()[2].Split(',').Length);

            // ExportToDisk: each hour the whole log replaces the file.
            Internals.InWorkingFolder(folder =>
            {
                // The first write holds the header and two rows.
                Assert.True(ReportLogHelper.WriteLogToFile(path, report(), false));
                log.Add(new DataLogItem { Channel = Channel.One, Position = ChannelPosition.Eight, ChannelState = ChannelStatus.Sampling });
                // After the added entry, the second write has three rows. The file read back
                // equals this last report, so the write replaced the file rather than appending to
                // it.
                Assert.True(ReportLogHelper.WriteLogToFile(path, report(), false));

                Assert.Equal(report(), File.ReadAllLines(Internals.Written(folder, "Reports.csv")));
            });
        }

        [Fact]
        public void LogEntriesAndSequenceRowsAreKeptThroughTheirFiles()
        {
            // The data log and sequence files hold these items as XmlSerializer writes them.
            Func<object, string> write = item =>
            {
                var text = new StringWriter();
                // The serializer is built for the item's runtime type, so a SequenceItem is
                // written under its own element names.
                new XmlSerializer(item.GetType()).Serialize(text, item);
                return text.ToString();
            };
            Func<Type, string, object> read = (type, xml) => new XmlSerializer(type).Deserialize(new StringReader(xml));

            var entryXml = write(Completed());
            var entry = (DataLogItem)read(typeof(DataLogItem), entryXml);
            // The one-hour duration is stored as the ISO 8601 text PT1H.
            Assert.Contains("<Duration>PT1H</Duration>", entryXml);
            // Comparing the CSV strings checks every exported column at once after the round trip.
            Assert.Equal(Completed().ConvertToCSVString(), entry.ConvertToCSVString());
            Assert.Equal((RestrictorTypes?)RestrictorTypes.Coarse, entry.Restrictor);
            Assert.Equal(Completed().LastAdjustmentTime, entry.LastAdjustmentTime);
            // The -5 hour offset survives along with the instant, so the adjustment time is not
            // moved into another zone.
            Assert.Equal(TimeSpan.FromHours(-5), entry.LastAdjustmentTime.Value.Offset);
            Assert.Equal(TimeSpan.FromSeconds(90), entry.LastAdjustmentTimeBetweenAdjustments);

            // An entry a run has only begun keeps its gaps, which the load-time clean-up reads.
            var begun = (DataLogItem)read(typeof(DataLogItem), write(new DataLogItem { Channel = Channel.Two, Position = ChannelPosition.Sixteen }));
            // The unset state, start and duration come back as null, not as default values.
            Assert.Equal((null, null, null, (ChannelPosition?)ChannelPosition.Sixteen), (begun.ChannelState, begun.StartTime, begun.Duration, begun.Position));

            // A queued row comes back queued, under the names the saved files carry.
            var row = SequenceItemFactory.CreateDefault(Channel.Two, ChannelPosition.Twelve);
            row.StartTime = Start;
            row.DurationMinutes = 90;
            row.SetQueuedState();
            row.Status = Belrador.Common.Modules.Sequence.Enums.SequenceStatus.Queue;
            var rowXml = write(row);
            var back = (SequenceItem)read(typeof(SequenceItem), rowXml);
            // Enums are written by member name, which is how the saved files hold them.
            Assert.Contains("<Position>Twelve</Position>", rowXml);
            Assert.Contains("<Status>Queue</Status>", rowXml);
            Assert.Equal((Channel.Two, ChannelPosition.Twelve, ChannelStatus.Queued, Start, 90d, row.Notes),
                (back.Channel, back.Position, back.ChannelStatus, back.StartTime.Value, back.DurationMinutes, back.Notes));
        }
    }
}

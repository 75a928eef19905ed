/*
 * Fills one data-log entry with a value in every column and binds it, together with two sparse
 * entries and a header model, to a DataLogReport. The report is rendered to PDF with Telerik's
 * ReportProcessor, and the raw PDF text is read back. Regexes pull the page width, the font size,
 * the left start of the text and each shown line out of the PDF operators. From these the test
 * checks that every line fits the page and that every column appears as "Name: value". Source
 * reaches the report's private data-source fields by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using BelradorFP.Enums;
using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.DataLog.Models;
using Norlanex.Modules.Reports.DataLog;
using Telerik.Reporting;
using Telerik.Reporting.Processing;
using Xunit;

namespace Belrador.Tests.Station
{
    /// <summary>
    /// The data-log PDF report, filled and rendered as DataLogSequenceViewModel's GenerateReport and
    /// Save do it (the view model needs WPF to be built).
    /// </summary>
    public class DataLogReportTests
    {
        private static readonly DateTime Start = new DateTime(2024, 5, 1, 8, 0, 0);

        [Fact]
        public void EveryColumnOfAnEntryIsReadableOnThePdfPage()
        {
            var columns = new Dictionary<string, object>
            {
                ["AdjustCount"] = 4, ["AvgFlowRate"] = 83.5, ["Channel"] = Channel.One, ["ChannelState"] = ChannelStatus.Completed,
                ["CanisterId"] = "CAN-7", ["Duration"] = TimeSpan.FromHours(1), ["EndPsia"] = 12.1, ["EndTime"] = Start.AddHours(1),
                ["LastAdjustmentCurrentFlowRate"] = 82.9, ["LastAdjustmentDirection"] = "Open", ["LastAdjustmentSteps"] = "12",
                ["LastAdjustmentTargetFlowRate"] = 83.3, ["LastAdjustmentTime"] = new DateTimeOffset(Start.AddMinutes(50), TimeSpan.FromHours(-5)),
                ["LastAdjustmentTimeBetweenAdjustments"] = TimeSpan.FromSeconds(90), ["MaxFlowRate"] = 85.0, ["MidPsia"] = 7.2,
                ["MinFlowRate"] = 80.5, ["Name"] = "Roof north", ["Position"] = ChannelPosition.Seven, ["Restrictor"] = RestrictorTypes.Coarse,
                ["SampleCalibratedFlowRate"] = 83.4, ["SampleDurationMinutes"] = 60.0, ["SampleTargetEndPsia"] = 12.0,
                ["SampleVolumeML"] = 6000.0, ["StartPsia"] = 1.1, ["StartTime"] = Start
            };
            var entry = new DataLogItem();
            foreach (var column in columns)
            {
                // GetProperty returns null for a key with no matching property, and SetValue on
                // null throws. Every key must therefore be an exact DataLogItem property name.
                typeof(DataLogItem).GetProperty(column.Key).SetValue(entry, column.Value);
            }

            // The report as GenerateReport fills it for "pdf,all,new", rendered as Save renders it.
            // The model's constructor builds a WPF collection view, and GetData reads the entries
            // through the collection's WPF lock, so the rows are the list GetData gives for them.
            var model = (DataLogModel)FormatterServices.GetUninitializedObject(typeof(DataLogModel));
            model.SiteName = "North roof";
            model.SerialNumber = "1900-0042";
            var report = new DataLogReport { DocumentName = "202405011200" };
            Source(report, "HeaderDataSource").Parameters.First().Value = model;
            // DataMember is cleared so that the list assigned next is bound as the rows
            // themselves.
            Source(report, "objectDataSource1").DataMember = null;
            // Two entries carry only channel, position, state and start time, which shows that
            // their empty columns are still printed. With the full entry, that makes three
            // CanisterId lines.
            Source(report, "objectDataSource1").DataSource = new List<DataLogItem>
            {
                new DataLogItem { Channel = Channel.Two, Position = ChannelPosition.Two, ChannelState = ChannelStatus.Sampling, StartTime = Start.AddHours(3) },
                new DataLogItem { Channel = Channel.Two, Position = ChannelPosition.One, ChannelState = ChannelStatus.Aborted, StartTime = Start.AddHours(2) },
                entry
            };
            var result = new ReportProcessor().RenderReport("PDF", new InstanceReportSource { ReportDocument = report }, null);

            // Code page 28591 maps each byte to one character, so the binary PDF reads as text
            // without shifting any positions.
            var pdf = Encoding.GetEncoding(28591).GetString(result.DocumentBytes);
            var pageWidth = double.Parse(Regex.Match(pdf, @"/MediaBox \[0 0 (\d+) \d+\]").Groups[1].Value);
            // The first /F1 font selection gives the font size and the x offset where the text
            // lines begin.
            var text = Regex.Match(pdf, @"/F1 (\d+) Tf \d+ TL (\d+) \d+ Td");
            var (fontSize, left) = (double.Parse(text.Groups[1].Value), double.Parse(text.Groups[2].Value));
            // Each "(…) Tj" operator shows one string. Backslash escapes are undone so the lines
            // compare with plain text.
            var lines = Regex.Matches(pdf, @"\(((?:\\.|[^\\)])*)\) Tj").Cast<Match>()
                .Select(m => Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1")).ToList();

            // Courier's characters are 0.6 em wide.
            Assert.All(lines, line => Assert.True(left + line.Length * 0.6 * fontSize <= pageWidth, line));
            foreach (var column in columns)
            {
                // Values are formatted with the current culture, matching the text the report
                // prints for dates, spans and decimals.
                Assert.Contains(column.Key + ": " + Convert.ToString(column.Value, CultureInfo.CurrentCulture), lines);
            }
            Assert.Contains("SiteName: North roof", lines);
            Assert.Contains("SerialNumber: 1900-0042", lines);
            Assert.Equal(3, lines.Count(l => l.StartsWith("CanisterId:")));
            // No line starts with a name ending in "String" or with "Guid", so those properties of
            // the entry stay off the page.
            Assert.DoesNotContain(lines, l => Regex.IsMatch(l, @"^(\w+String|Guid):"));
        }

        /// <summary>
        /// The data sources are private instance fields. A wrong name makes GetField return null,
        /// and GetValue on it then throws.
        /// </summary>
        private static ObjectDataSource Source(DataLogReport report, string name) =>
            (ObjectDataSource)typeof(DataLogReport).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(report);
    }
}

/*
 * Collects the measurements and settings of one sampling run on a channel position and renders
 * them as a plain-text diagnostic report. The constructor fixes the identity fields and the
 * channel configuration, and builds a CurrentPositionAdjustmentData from the configuration's
 * restrictor and max step position. It also stamps StartTime with the current time. During the
 * run, callers fill in pressures, adjustments, errors, motor stall data and the end time through
 * the settable members. ToString lays out the summaries first, then any old data carried over from
 * an earlier log file, then the header details, errors, configuration printout and full adjustment
 * details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.FlowRateBenchmarks.Models;
using Norlanex.Modules.Sampling.Models.MotorStall;

namespace Norlanex.Modules.Sampling.Models.Diagnostics
{
    internal sealed class SamplingDiagnosticData
    {
        /// <summary>
        /// channelConfiguration must be non-null, because its Restrictor and MaxStepPosition are
        /// read here. When sampleEndTime is null, EndTime starts at the construction time, so the
        /// printed duration is zero until EndTime is set.
        /// </summary>
        internal SamplingDiagnosticData(Channel channel,
                                        ChannelPosition position,
                                        IChannelConfiguration channelConfiguration,
                                        SampleRunType sampleRunType,
                                        IEnumerable<FlowRateBenchmarkItem> benchmarks,
                                        string userSerialNumber,
                                        string instrumentSerialNumber,
                                        double atmosphericPressure,
                                        string softwareVersion,
                                        DateTime? sampleEndTime)
        {
            AtmosphericPressure = atmosphericPressure;

            Channel = channel;

            Position = position;
            ChannelConfiguration = channelConfiguration;
            CurrentPositionAdjustmentData = new CurrentPositionAdjustmentData(channel, channelConfiguration.Restrictor, benchmarks, channelConfiguration.MaxStepPosition);
            SampleRunType = sampleRunType;
            UserSerialNumber = userSerialNumber;
            InstrumentSerialNumber = instrumentSerialNumber;
            SoftwareVersion = softwareVersion;

            StartTime = DateTime.Now;
            EndTime = sampleEndTime ?? DateTime.Now;
        }

        internal double AtmosphericPressure { get; }
        internal double EndPressureAfterCS1200Close { get; set; }
        internal double EndPressureBeforeRotaryValveMove { get; set; }
        internal double EndPressureAfterRotaryValveMove { get; set; }
        /// <summary>
        /// Lines added here are printed in the order added, between separator lines under the
        /// Errors heading, with no extra formatting.
        /// </summary>
        internal List<string> Errors { get; } = new List<string>();
        /// <summary>
        /// Holds lines from a previous log file at the same path. DiagnosticLogHelper.CreateLog
        /// fills it only while it is empty, and the report prints it between the Start and End Old
        /// Data markers.
        /// </summary>
        internal List<string> OldData { get; } = new List<string>();
        internal double StartPressureAfterCS1200Open { get; set; }
        internal double StartPressureBeforeRotaryValveMove { get; set; }
        internal double StartPressureAfterRotaryValveMove { get; set; }
        internal List<SamplingAdjustmentData> SamplingAdjustments { get; } = new List<SamplingAdjustmentData>();
        internal Channel Channel { get; }
        internal IChannelConfiguration ChannelConfiguration { get; }
        internal string UserSerialNumber { get; }
        internal DateTime EndTime { get; set; }
        internal string InstrumentSerialNumber { get; }
        internal CurrentPositionAdjustmentData CurrentPositionAdjustmentData { get; }
        /// <summary>
        /// Not set by the constructor. ToString calls MotorStallData.ToString directly, so this
        /// must be assigned before a report is rendered.
        /// </summary>
        internal MotorStallData MotorStallData { get; set; }
        internal ChannelPosition Position { get; }
        internal SampleRunType SampleRunType { get; }
        internal string SoftwareVersion { get; }
        internal DateTime StartTime { get; }

        /// <summary>
        /// Pressures are shown with three decimals and the duration with two, using the current
        /// culture's N format; for example, N3 turns 14.6959 into 14.696. Each adjustment appears
        /// twice: a one-line quick summary near the top and its full ToString at the end.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("====================================================================================");
            sb.AppendLine("Quick Sample Summary");
            sb.AppendLine("====================================================================================");
            sb.AppendLine();

            sb.AppendLine("Sample Pressure Summary");
            sb.AppendLine(string.Format("Start Psia BEFORE rotary valve move: {0}", StartPressureBeforeRotaryValveMove.ToString("N3")));
            sb.AppendLine(string.Format("Start Psia AFTER rotary valve move: {0}", StartPressureAfterRotaryValveMove.ToString("N3")));
            sb.AppendLine(string.Format("Start Psia AFTER CS1200 open: {0}", StartPressureAfterCS1200Open.ToString("N3")));
            sb.AppendLine();
            sb.AppendLine(string.Format("End Psia BEFORE rotary valve move: {0}", EndPressureBeforeRotaryValveMove.ToString("N3")));
            sb.AppendLine(string.Format("End Psia AFTER rotary valve move: {0}", EndPressureAfterRotaryValveMove.ToString("N3")));
            sb.AppendLine(string.Format("End Psia AFTER CS1200 close: {0}", EndPressureAfterCS1200Close.ToString("N3")));
            sb.AppendLine();
            sb.AppendLine("Sample Adjustment Summary");
            sb.AppendLine(string.Format("Total Adjustments Made: {0}", SamplingAdjustments.Count().ToString()));
            SamplingAdjustments.ForEach(q => sb.AppendLine(q.GetQuickSummary()));
            sb.AppendLine();

            sb.AppendLine("Current Position Adjustments");
            sb.AppendLine(CurrentPositionAdjustmentData.ToString());
            sb.AppendLine();

            sb.AppendLine("Motor Stall Detection Summary");
            sb.AppendLine(MotorStallData.ToString());
            sb.AppendLine();

            // The old-data block is left out entirely when nothing was carried over, so a first
            // report for a path has no empty markers.
            if (OldData.Any())
            {
                sb.AppendLine("====================================================================================");
                sb.AppendLine("Start Old Data");
                sb.AppendLine("====================================================================================");
                OldData.ForEach(q => sb.AppendLine(q));
                sb.AppendLine("====================================================================================");
                sb.AppendLine("End Old Data");
                sb.AppendLine("====================================================================================");
            }

            sb.AppendLine("====================================================================================");
            sb.AppendLine(string.Format("Channel {0} Position {1} - Sampling Diagnostic Log", Channel.GetDisplayName(), Position.GetDisplayName()));
            sb.AppendLine("====================================================================================");
            sb.AppendLine(string.Format("Software Version: {0}", SoftwareVersion));
            sb.AppendLine(string.Format("Instrument Serial Number: {0}", InstrumentSerialNumber));
            sb.AppendLine(string.Format("User Serial Number: {0}", UserSerialNumber));
            sb.AppendLine(string.Format("Sample Run Type: {0}", SampleRunType.ToString()));
            sb.AppendLine(string.Format("Start Time: {0}", StartTime.ToString()));
            sb.AppendLine(string.Format("End Time: {0}", EndTime.ToString()));
            // Duration is EndTime minus StartTime, in minutes. For example, a start of 10:00:00
            // and an end of 10:12:30 give 12.5 minutes, printed as 12.50.
            sb.AppendLine(string.Format("Total Duration Mins: {0}", (EndTime - StartTime).TotalMinutes.ToString("N2")));
            sb.AppendLine();
            sb.AppendLine(string.Format("Atmospheric Pressure: {0}", AtmosphericPressure.ToString("N3")));
            sb.AppendLine("Errors");
            sb.AppendLine("====================================================================================");
            Errors.ForEach(q => sb.AppendLine(q));
            sb.AppendLine("====================================================================================");

            // The configuration renders its own block and is passed the atmospheric pressure
            // recorded at construction.
            sb.AppendLine(ChannelConfiguration.GetPrintOut(AtmosphericPressure));

            sb.AppendLine("====================================================================================");
            sb.AppendLine("Sampling Adjustments Data");
            sb.AppendLine("====================================================================================");
            sb.AppendLine();
            // The full per-adjustment detail comes last and follows the same order as the quick
            // summaries printed above.
            SamplingAdjustments.ForEach(q => sb.AppendLine(q.ToString()));

            return sb.ToString();
        }
    }
}

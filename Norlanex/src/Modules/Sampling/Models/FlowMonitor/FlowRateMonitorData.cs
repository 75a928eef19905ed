/*
 * Collects the settings of one flow rate monitoring run and the readings taken during it, and
 * renders them as a text report. The constructor copies values from a FlowRateMonitorParameters.
 * After that, readings are appended to Samples, and callers assign the time and volume fields the
 * constructor leaves unset. ToString writes the settings header, then a one-line summary per
 * reading, then the full detail of each reading, both passes in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Norlanex.Modules.Sampling.Models.FlowMonitor
{
    internal sealed class FlowRateMonitorData
    {
        #region Constructors

        /// <summary>
        /// Copies every parameter value except EventAggregator; TargetEndPsia is stored as
        /// TargetEndPressurePsia. A null parameters object throws NullReferenceException on the
        /// first read.
        /// </summary>
        internal FlowRateMonitorData(FlowRateMonitorParameters parameters)
        {
            this.AtmospherePsia = parameters.AtmospherePsia;
            this.DeviceName = parameters.DeviceName;
            this.InitialTargetFlowRate = parameters.InitialTargetFlowRate;
            this.SampleDurationMins = parameters.SampleDurationMins;
            this.SampleEndTime = parameters.SampleEndTime;
            this.SampleIntervalSecs = parameters.SampleIntervalSecs;
            this.SampleStartTime = parameters.SampleStartTime;
            this.TargetEndPressurePsia = parameters.TargetEndPsia;
            this.TotalVolumeML = parameters.TotalVolumeML;
            this.UpdateIntervalMS = parameters.UpdateIntervalMS;
        }
        #endregion

        #region Properties

        internal double AtmospherePsia { get; }
        internal string DeviceName { get; }
        internal double InitialTargetFlowRate { get; }
        /// <summary>
        /// MandatoryLoggingStartTime, NoAdjustStartTime and TargetEndVolumeML are not set by the
        /// constructor. They stay at DateTime.MinValue or 0 until a caller assigns them, and the
        /// report shows those defaults.
        /// </summary>
        internal DateTime MandatoryLoggingStartTime { get; set; }
        internal DateTime NoAdjustStartTime { get; set; }
        internal double SampleDurationMins { get; }
        internal DateTime SampleEndTime { get; set; }
        internal double SampleIntervalSecs { get; set; }
        /// <summary>
        /// Reading order matters: both report passes walk this list from first to last.
        /// </summary>
        internal List<FlowRateMonitorSampleData> Samples { get; }
            = new List<FlowRateMonitorSampleData>();
        internal DateTime SampleStartTime { get; set; }
        internal double TargetEndPressurePsia { get; set; }
        internal double TargetEndVolumeML { get; set; }
        internal double TotalVolumeML { get; set; }
        internal double UpdateIntervalMS { get; set; }

        #endregion

        #region Methods

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("====================================================================================");
            sb.AppendLine(string.Format("Channel {0} Flow Rate Monitor Data", DeviceName));
            sb.AppendLine("====================================================================================");

            sb.AppendLine(string.Format("Sample Start Time: {0}", SampleStartTime.ToString()));
            sb.AppendLine(string.Format("Expected Sample End Time: {0}", SampleEndTime.ToString()));

            sb.AppendLine(string.Format("Sample Duration: {0} mins", SampleDurationMins.ToString()));
            sb.AppendLine(string.Format("No Adjust Start Time: {0}", NoAdjustStartTime.ToString()));
            sb.AppendLine(string.Format("Mandatory Logging Start Time: {0}", MandatoryLoggingStartTime.ToString()));

            sb.AppendLine(string.Format("Target End Pressure: {0} psia", TargetEndPressurePsia.ToString("N3")));
            sb.AppendLine(string.Format("Target End Volume: {0} mL", TargetEndVolumeML.ToString("N2")));
            sb.AppendLine(string.Format("Atmospheric Pressure: {0} psia", AtmospherePsia.ToString("N3")));
            sb.AppendLine(string.Format("Sample Interval Secs: {0}", SampleIntervalSecs.ToString()));
            sb.AppendLine(string.Format("Initial Target Flow Rate: {0} cc/min", InitialTargetFlowRate.ToString("N3")));
            sb.AppendLine(string.Format("Total Volume: {0} mL", TotalVolumeML.ToString("N3")));
            // N0 rounds to a whole number, so 250.6 ms prints as 251.
            sb.AppendLine(string.Format("Update interval: {0} ms", UpdateIntervalMS.ToString("N0")));

            sb.AppendLine();
            sb.AppendLine("Flow Rate Monitor Readings");
            sb.AppendLine();
            // Count() here is the LINQ extension; on a List it returns the list's own Count.
            sb.AppendLine(string.Format("Number of flow rate readings: {0}", Samples.Count().ToString()));

            sb.AppendLine("Flow Rate Readings Summary");
            Samples.ForEach(sample =>
            {
                sb.AppendLine(sample.GetQuickSummaryDetail());
            });

            sb.AppendLine();

            // A second pass over the same readings prints the full multi-line detail after all the
            // summaries.
            Samples.ForEach(sample => 
            {
                sb.AppendLine(sample.ToString());
            });

            return sb.ToString();
        }

        #endregion
    }
}

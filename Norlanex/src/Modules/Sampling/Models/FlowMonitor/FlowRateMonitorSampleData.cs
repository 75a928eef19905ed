/*
 * One flow rate monitor reading: pressure, real-time and averaged flow, projections toward the
 * sample end, and the adjustment decision made from them. Values are assigned through public
 * setters and only formatted here, either as a one-line summary or as a sectioned multi-line
 * block. Numbers and times use the current culture's formatting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Norlanex.Modules.Sampling.Models.FlowMonitor
{
    public sealed class FlowRateMonitorSampleData
    {
        #region Properties

        public double AdjustedFlowRate { get; set; }
        public double CurrentPsia { get; set; }
        public double CurrentVolumeFilledCC { get; set; }
        public double FormattedAverageFlowRate { get; set; }
        public bool IsAdjustmentNeeded { get; set; }
        /// <summary>
        /// This is a nullable fraction, not a percent. The P2 format used by both methods
        /// multiplies by 100, so 0.0526 shows as 5.26 with a percent sign, and null shows as 0.00.
        /// </summary>
        public double? PercentDeltaOfTargetToActual { get; set; }
        public double ProjectedEndingVolumeCC { get; set; }
        public double ProjectedEndPsia { get; set; }
        public double ProjectedVolumeFilledCC { get; set; }
        public double RawAverageFlowRate { get; set; }
        /// <summary>
        /// string.Format writes a null detail string as empty text.
        /// </summary>
        public string IsAdjustmentNeededResultDetail { get; set; }
        public bool NoFlowAdjustmentOverride { get; set; }
        public double RealTimeFlowRate { get; set; }
        public double SampleMinutesRemaining { get; set; }
        public int SampleNumber { get; set; }
        /// <summary>
        /// Both outputs print Timestamp in the culture's default date and time format.
        /// </summary>
        public DateTime Timestamp { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Flow rates get four decimals and pressure gets three. GetValueOrDefault turns a missing
        /// delta into 0, so the line is always complete.
        /// </summary>
        public string GetQuickSummaryDetail()
        {
            return string.Format("{0} - Reading #{1}: {2} psia, Realtime Flow {3} cc/min, Raw Avg. Flow {4} cc/min, {5} Off target",
                this.Timestamp.ToString(),
                this.SampleNumber.ToString(),
                this.CurrentPsia.ToString("N3"),
                this.RealTimeFlowRate.ToString("N4"),
                this.RawAverageFlowRate.ToString("N4"),
                this.PercentDeltaOfTargetToActual.GetValueOrDefault().ToString("P2"));
        }

        /// <summary>
        /// Sections appear in a fixed order: decision and timing, flow rate detail, then projection
        /// and adjustment detail. Rule lines carrying the reading number frame the whole block.
        /// </summary>
        public override string ToString()
        {
            var detail = new StringBuilder();
            detail.AppendLine("====================================================================================");
            detail.AppendLine(string.Format("Flow Rate Reading #{0}", this.SampleNumber.ToString()));
            detail.AppendLine("====================================================================================");
            detail.AppendLine();

            detail.AppendLine(string.Format("Is adjustment needed? {0}",this.IsAdjustmentNeeded.ToString()));
            detail.AppendLine(string.Format("Adjustment needed detail: {0}", this.IsAdjustmentNeededResultDetail));
            detail.AppendLine(string.Format("Timestamp: {0}", this.Timestamp.ToString()));
            detail.AppendLine(string.Format("Sample Minutes Remaining: {0}", this.SampleMinutesRemaining.ToString("N2")));
            detail.AppendLine(string.Format("Current Psia: {0}",this.CurrentPsia.ToString("N3")));
           
            detail.AppendLine();
            detail.AppendLine("Flow Rate Detail");
            detail.AppendLine("====================================================================================");

            detail.AppendLine(string.Format("Real Time Flow Rate: {0} cc/min", this.RealTimeFlowRate.ToString("N4")));
            detail.AppendLine(string.Format("Raw Avg Flow Rate: {0} cc/min", this.RawAverageFlowRate.ToString("N4")));
            // Unlike the fixed-decimal flow values around it, this uses the default double format,
            // so it shows whatever precision was stored.
            detail.AppendLine(string.Format("Formatted Avg Flow Rate: {0} cc/min", this.FormattedAverageFlowRate.ToString()));

            detail.AppendLine();
            detail.AppendLine("Projection and Adjustment Detail");
            detail.AppendLine("====================================================================================");
            detail.AppendLine(string.Format("No Flow Adjustment Override? {0}", this.NoFlowAdjustmentOverride.ToString()));
            detail.AppendLine(string.Format("Current Volume Filled : {0} cc",this.CurrentVolumeFilledCC.ToString("N3")));
            // Projected volume uses four decimals, while current volume filled uses three.
            detail.AppendLine(string.Format("Projected Volume Filled: {0} cc", this.ProjectedVolumeFilledCC.ToString("N4")));
            detail.AppendLine(string.Format("Projected Ending Volume: {0} cc", this.ProjectedEndingVolumeCC.ToString("N4")));
            detail.AppendLine(string.Format("Projected End Psia: {0}", this.ProjectedEndPsia.ToString("N4")));
            detail.AppendLine(string.Format("Percent delta of target from actual: {0}",
                this.PercentDeltaOfTargetToActual.GetValueOrDefault().ToString("P2")));
            // AdjustedFlowRate is printed whether or not IsAdjustmentNeeded is true.
            detail.AppendLine(string.Format("Flow Rate to adjust to: {0} cc/min", this.AdjustedFlowRate.ToString("N4")));

            detail.AppendLine();
            detail.AppendLine("====================================================================================");
            detail.AppendLine(string.Format("End of Flow Rate Reading  #{0}", this.SampleNumber.ToString()));
            detail.AppendLine("====================================================================================");

            return detail.ToString();
        }

        #endregion
    }
}

/*
 * Collects the settings and running counts of motor stall detection for one sample, together with
 * the individual checks. ToString writes the summary lines first, then each check's own block from
 * MotorStallCheckData.ToString in list order, and ends with a blank line.
 */
using System.Collections.Generic;
using System.Text;

namespace Norlanex.Modules.Sampling.Models.MotorStall
{
    internal sealed class MotorStallData
    {
        #region Internal Properties

        internal bool AbortSampleOnMotorStall { get; set; }
        internal double FlowRateChangedThresholdPercent { get; set; }
        internal bool HasMotorStalled { get; set; }
        internal double MinEligibleFlowRate { get; set; }
        internal int MinEligibleStepsMoved { get; set; }
        internal int MotorStallCheckCount { get; set; }
        internal int MotorStallCount { get; set; }
        internal int MotorStallCountThreshold { get; set; }
        /// <summary>
        /// Initialised once and get-only, so it is never null; an empty list adds no check blocks
        /// to the text.
        /// </summary>
        internal List<MotorStallCheckData> MotorStallCheckData { get; } = new List<MotorStallCheckData>();

        #endregion Internal Properties

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"Has Motor Stalled? {HasMotorStalled.ToString()}");
            sb.AppendLine($"Number of Motor Stall Checks: {MotorStallCheckCount.ToString()}");
            sb.AppendLine($"Number of Motor Stalls: {MotorStallCount.ToString()}");
            sb.AppendLine($"Abort Sample On Motor Stall? {AbortSampleOnMotorStall.ToString()}");
            sb.AppendLine($"Minimum Eligible Flow Rate: {MinEligibleFlowRate.ToString()} cc/min");
            sb.AppendLine($"Minimum Eligible Steps Moved: {MinEligibleStepsMoved.ToString()} steps");
            sb.AppendLine($"Motor stall count threshold: {MotorStallCountThreshold.ToString()}");
            // Printed with P2, so the threshold is held as a fraction: 0.05 shows as 5.00 %.
            sb.AppendLine($"Flow Rate Changed Threshold Percent: {FlowRateChangedThresholdPercent.ToString("P2")}");
            MotorStallCheckData.ForEach(q =>
            {
                sb.AppendLine(q.ToString());
            });
            sb.AppendLine();

            return sb.ToString();
        }
    }
}

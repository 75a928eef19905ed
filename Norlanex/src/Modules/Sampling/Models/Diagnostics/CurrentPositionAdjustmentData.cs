/*
 * Holds the per-channel settings for a series of position adjustment checks and hands out a
 * numbered PositionAdjustmentData for each check. The channel, restrictor, benchmarks and max step
 * position are fixed at construction and passed unchanged into every created item, while the check
 * counter grows by one per call. ToString reports that counter and then each entry in Adjustments.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Utils.PositionAdjustment;
using Norlanex.Modules.FlowRateBenchmarks.Models;
using BelradorFP.Enums;
using System.Collections.Generic;
using System.Text;

namespace Norlanex.Modules.Sampling.Models.Diagnostics
{
    internal sealed class CurrentPositionAdjustmentData
    {
        #region Constructors

        internal CurrentPositionAdjustmentData(
                Channel channel,
                RestrictorTypes restrictor,
                IEnumerable<FlowRateBenchmarkItem> benchmarks,
                int maxStepPosition)
        {
            Benchmarks = benchmarks;
            Channel = channel;
            MaxStepPosition = maxStepPosition;
            Restrictor = restrictor;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Only the reference is fixed; callers add items through the returned list, and ToString
        /// prints them in insertion order.
        /// </summary>
        internal List<PositionAdjustmentData> Adjustments { get; }
            = new List<PositionAdjustmentData>();

        internal IEnumerable<FlowRateBenchmarkItem> Benchmarks { get; }

        public int MaxStepPosition { get; }

        internal Channel Channel { get; }
        internal int PositionAdjustmentCheckCount { get; private set; }
        internal RestrictorTypes Restrictor { get; }

        #endregion

        #region Methods

        internal PositionAdjustmentData CreateNextPositionAdjustmentData(
                double currentFlowRate,
                int currentPosition)
        {
            // Postfix increment: the first item gets number 0 and the second gets 1, so afterward
            // the counter equals the number of items created.
            return new PositionAdjustmentData(
                PositionAdjustmentCheckCount++,
                Channel,
                Restrictor,
                Benchmarks,
                currentFlowRate,
                currentPosition,
                MaxStepPosition);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine();

            sb.AppendLine("Current Position Adjustment Summary");
            sb.AppendLine(string.Format("Number of position adjustment checks: {0}",
                PositionAdjustmentCheckCount.ToString()));

            Adjustments.ForEach(q => sb.AppendLine(q.ToString()));

            return sb.ToString();
        }
        #endregion
    }
}

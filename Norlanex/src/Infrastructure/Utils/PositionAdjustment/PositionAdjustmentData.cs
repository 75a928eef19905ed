/*
 * Holds the state of one position-adjustment check. Constructor inputs are read-only, while the
 * settable properties and the Details log are filled in by CurrentPositionAdjustmentHelper as it
 * works. ToString renders everything as a multi-line report headed by the id and the creation
 * time.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.FlowRateBenchmarks.Models;
using BelradorFP.Enums;
using BelradorFP.Extensions;
using System;
using System.Collections.Generic;
using System.Text;


namespace Norlanex.Infrastructure.Utils.PositionAdjustment
{
    internal sealed class PositionAdjustmentData
    {
        internal PositionAdjustmentData(int id, Channel channel, RestrictorTypes restrictor, IEnumerable<FlowRateBenchmarkItem> benchmarks,
            double currentFlowRate, int currentPosition, int maxStepPosition)
        {
            Id = id;
            Channel = channel;
            Restrictor = restrictor;
            Benchmarks = benchmarks;
            CurrentFlowRate = currentFlowRate;
            CurrentPosition = currentPosition;
            MaxStepPosition = maxStepPosition;
            // This is local time when the object is built, not when the helper runs.
            TimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Absolute flow difference between the two closest benchmarks; it stays 0 until
        /// interpolation reaches it.
        /// </summary>
        internal double BenchmarkFlowRateRange { get; set; }
        internal IEnumerable<FlowRateBenchmarkItem> Benchmarks { get; }
        /// <summary>
        /// Absolute step difference between the two closest benchmarks; a value of zero stops
        /// interpolation.
        /// </summary>
        internal int BenchmarkStepRange { get; set; }
        internal Channel Channel { get; }
        internal int MaxStepPosition { get; }

        internal FlowRateBenchmarkItem ClosestBenchmarkAboveCurrentFlowRate { get; set; }

        /// <summary>
        /// Null when the lookup found nothing; the helper may replace a null lower neighbour with
        /// the highest no-flow benchmark.
        /// </summary>
        internal FlowRateBenchmarkItem ClosestBenchmarkBelowCurrentFlowRate { get; set; }

        internal double CurrentFlowRate { get; }

        internal int CurrentPosition { get; }

        /// <summary>
        /// Entries are appended in the order the decisions are made, and ToString prints each one
        /// on its own line.
        /// </summary>
        internal List<string> Details { get; } = new List<string>();

        internal double FlowRateDeltaFromClosestBenchmarkBelowToCurrentFlowRate { get; set; }

        internal int Id { get; }

        internal DateTime TimeStamp { get; }

        internal bool NeedsAdjustment { get; set; }

        /// <summary>
        /// Holds |1 - CurrentPosition / ProjectedPosition| as a fraction, which ToString formats as
        /// a percentage.
        /// </summary>
        internal double PercentDeltaFromProjectedPosition { get; set; }

        /// <summary>
        /// Null means no projection was made or, after SetProjectedPositionIfNecessary, that no
        /// adjustment is needed.
        /// </summary>
        internal int? ProjectedPosition { get; set; }

        internal double RatioOfFlowRateDeltaToBenchmarkFlowRateRange { get; set; }

        internal RestrictorTypes Restrictor { get; }

        /// <summary>
        /// The rounded share of the step range that is added to the lower benchmark's position.
        /// </summary>
        internal int StepsToAddToClosestBenchmarkBelowPosition { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine();
            sb.AppendLine($"Position Adjustment Check #{Id.ToString()} - {TimeStamp.ToString()}");
            sb.AppendLine("====================================================================================");

            sb.AppendLine($"Channel: {Channel.GetDisplayName()}");
            sb.AppendLine($"Restrictor: #{Restrictor.GetDisplayName()}");
            sb.AppendLine($"Maximum Step Position: {MaxStepPosition.ToString()}");
            sb.AppendLine($"Current Flow Rate: {CurrentFlowRate.ToString("N3")}");
            sb.AppendLine($"Current Position: {CurrentPosition.ToString()}");
            sb.AppendLine($"Does Current Position need adjustment? {NeedsAdjustment.ToString()}");

            // Lines for nullable values are written only when a value is present. The numeric
            // intermediates are always printed and show 0 when their step was never reached.
            if (ProjectedPosition.HasValue)
            {
                sb.AppendLine($"Projected Current Position: {ProjectedPosition.Value.ToString()}");
            }

            sb.AppendLine($"Percent off from projected current position: {PercentDeltaFromProjectedPosition.ToString("P2")}");

            if (ClosestBenchmarkBelowCurrentFlowRate != null)
            {
                sb.AppendLine($"Closest Benchmark Below Current FlowRate: {ClosestBenchmarkBelowCurrentFlowRate.ToString()}");
            }

            if (ClosestBenchmarkAboveCurrentFlowRate != null)
            {
                sb.AppendLine($"Closest Benchmark Above Current FlowRate: {ClosestBenchmarkAboveCurrentFlowRate.ToString()}");
            }

            sb.AppendLine($"Benchmark step range: {BenchmarkStepRange.ToString()}");
            sb.AppendLine($"Benchmark flow rate range: {BenchmarkFlowRateRange.ToString("N3")}");
            sb.AppendLine($"Flow Rate Delta From Closest Benchmark Below To Current Flow Rate: {FlowRateDeltaFromClosestBenchmarkBelowToCurrentFlowRate.ToString("N3")}");
            sb.AppendLine($"Ratio Of Flow Rate Delta To Benchmark Flow Rate Range: {RatioOfFlowRateDeltaToBenchmarkFlowRateRange.ToString("N3")}");
            sb.AppendLine($"Steps to add to the closest benchmark below position: {StepsToAddToClosestBenchmarkBelowPosition.ToString()}");

            sb.AppendLine("Details:");
            Details.ForEach(q => sb.AppendLine(q));

            sb.AppendLine("====================================================================================");
            return sb.ToString();
        }
    }
}

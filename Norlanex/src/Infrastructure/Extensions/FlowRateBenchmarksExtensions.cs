using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.FlowRateBenchmarks.Models;
using BelradorFP.Enums;
using System.Collections.Generic;
using System.Linq;

namespace Norlanex.Infrastructure.Extensions
{
    /// <summary>
    /// All lookups here return null rather than throw when the collection is null or empty, so
    /// callers must null-check every result.
    /// </summary>
    public static class FlowRateBenchmarksExtensions
    {
        /// <summary>
        /// Filteres the given flowrate benchmarks by the given channel and restrictor.
        /// </summary>
        /// <param name="benchMarks">The benchmarks.</param>
        /// <param name="channel">The channel to filter by.</param>
        /// <param name="restrictor">The restrictor to filter by.</param>
        /// <returns>New collection with constraints met.</returns>
        public static IEnumerable<FlowRateBenchmarkItem> FilterByChannelAndRestrictor(this IEnumerable<FlowRateBenchmarkItem> benchMarks,
            Channel channel, RestrictorTypes restrictor)
        {
            // check for items
            if (!benchMarks.HasBenchmarks())
            {
                // Null, not an empty list, signals "no data at all"; a non-empty source with no
                // matching channel and restrictor gives an empty list instead.
                return null;
            }

            // ToList materialises the filter once, so later Any, Min and First calls do not re-run
            // the predicate over the source.
            return benchMarks.Where(q => q.Channel == channel && q.Restrictor == restrictor).ToList();
        }

        /// <summary>
        /// Gets the closest benchmark at or above target flow rate. If nothing is at or above, returns null.
        /// </summary>
        /// <param name="benchMarks">The benchmarks.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="restrictor">The restrictor.</param>
        /// <param name="targetFlowRate">The target flow rate.</param>
        /// <returns></returns>
        public static FlowRateBenchmarkItem GetClosestBenchmarkAboveTargetFlowRate(this IEnumerable<FlowRateBenchmarkItem> benchMarks,
            Channel channel, RestrictorTypes restrictor, double targetFlowRate)
        {
            // check for items
            if (!benchMarks.HasBenchmarks())
            {
                return null;
            }

            // FilterByChannelAndRestrictor can return an empty list, so the emptiness check below
            // is still needed.
            var filtered = benchMarks.FilterByChannelAndRestrictor(channel, restrictor);

            // check for items
            if (filtered == null || !filtered.Any())
            {
                return null;
            }

            // need the primary (position) and secondary (diff) collections
            var diffs = filtered.Select(q => new { q.Position, Diff = System.Math.Abs(q.FlowRate - targetFlowRate), q.FlowRate });

            // check for items
            if (diffs == null || !diffs.Any())
            {
                return null;
            }

            // find items that are above target flow rate
            var above = diffs.Where(q => q.FlowRate >= targetFlowRate);

            // check for items
            if (above == null || !above.Any())
            {
                return null;
            }

            // Example: target 5.0 with benchmarks at 4.8, 5.3 and 6.0 leaves 5.3 and 6.0 here, so
            // minDiff is 0.3.
            double minDiff = above.Min(q => q.Diff);
            // On a tie the first item in collection order wins.
            int closestPosition = above.First(q => q.Diff == minDiff).Position; // can have more than one with the closest difference

            // The lookup is by position, so if two benchmarks share a position the first one in
            // the filtered list is returned, which may not be the one measured.
            return filtered.FirstOrDefault(q => q.Position == closestPosition);
        }

        /// <summary>
        /// Gets the last benchmark added.
        /// </summary>
        /// <param name="benchMarks">The benchmarks.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="restrictor">The restrictor.</param>
        /// <returns></returns>
        public static FlowRateBenchmarkItem GetLastBenchmarkAdded(this IEnumerable<FlowRateBenchmarkItem> benchMarks,
            Channel channel, RestrictorTypes restrictor)
        {
            // check for items
            if (!benchMarks.HasBenchmarks())
            {
                return null;
            }

            var filtered = benchMarks.FilterByChannelAndRestrictor(channel, restrictor);

            // check for items
            if (filtered == null || !filtered.Any())
            {
                return null;
            }

            // If several benchmarks share the latest timestamp, the first in collection order is
            // returned.
            System.DateTime mostRecentTimeStamp = filtered.Max(q => q.TimeStamp);

            return filtered.FirstOrDefault(q => q.TimeStamp == mostRecentTimeStamp);
        }

        /// <summary>
        /// Gets the no flow benchmark with the highest position.
        /// </summary>
        /// <param name="benchMarks">The benchmarks.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="restrictor">The restrictor.</param>
        /// <returns></returns>
        public static FlowRateBenchmarkItem GetHighestNoFlowBenchmark(this IEnumerable<FlowRateBenchmarkItem> benchMarks,
            Channel channel, RestrictorTypes restrictor)
        {
            // check for items
            if (!benchMarks.HasBenchmarks())
            {
                return null;
            }

            var filtered = benchMarks.FilterByChannelAndRestrictor(channel, restrictor);

            // check for items
            if (filtered == null || !filtered.Any())
            {
                return null;
            }

            // Zero or negative flow rates count as no-flow benchmarks.
            var low = filtered.Where(q => q.FlowRate <= 0);

            // check for items
            if (!low.Any())
            {
                return null;
            }

            // Example: no-flow benchmarks at positions 10 and 25 give position 25.
            int highestPosition = low.Max(q => q.Position);

            return low.FirstOrDefault(q => q.Position == highestPosition); // can have more than one with the highest position
        }

        /// <summary>
        /// Gets the closest benchmark at or below target flow rate. If nothing is at or below, returns null.
        /// </summary>
        /// <param name="benchMarks">The benchmarks.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="restrictor">The restrictor.</param>
        /// <param name="targetFlowRate">The target flow rate.</param>
        /// <returns></returns>
        public static FlowRateBenchmarkItem GetClosestBenchmarkBelowTargetFlowRate(this IEnumerable<FlowRateBenchmarkItem> benchMarks,
            Channel channel, RestrictorTypes restrictor, double targetFlowRate)
        {
            // check for items
            if (!benchMarks.HasBenchmarks())
            {
                return null;
            }

            var filtered = benchMarks.FilterByChannelAndRestrictor(channel, restrictor);

            // check for items
            if (filtered == null || !filtered.Any())
            {
                return null;
            }

            // need the primary (position) and secondary (diff) collections
            var diffs = filtered.Select(q => new { q.Position, Diff = System.Math.Abs(q.FlowRate - targetFlowRate), q.FlowRate });

            // check for items
            if (diffs == null || !diffs.Any())
            {
                return null;
            }

            // find items that are below target flow rate
            var below = diffs.Where(q => q.FlowRate <= targetFlowRate);

            // check for items
            if (below == null || !below.Any())
            {
                return null;
            }

            // Example: target 5.0 with benchmarks at 4.2, 4.8 and 5.3 leaves 4.2 and 4.8 here, so
            // minDiff is 0.2.
            double minDiff = below.Min(q => q.Diff);
            int closestPosition = below.First(q => q.Diff == minDiff).Position; // can have more than one with the closest difference

            // The lookup is by position, so a duplicated position returns the first match in the
            // filtered list.
            return filtered.FirstOrDefault(q => q.Position == closestPosition);
        }

        /// <summary>
        /// Searchs the benchmark list for an item that has the closest flow rate to the target flow rate.
        /// </summary>
        /// <param name="benchMarks">The benchmarks.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="restrictor">The restrictor.</param>
        /// <param name="targetFlowRate">The target flow rate.</param>
        /// <returns></returns>
        public static FlowRateBenchmarkItem GetClosestBenchmarkToTargetFlowRate(this IEnumerable<FlowRateBenchmarkItem> benchMarks,
            Channel channel, RestrictorTypes restrictor, double targetFlowRate)
        {
            // check for items
            if (!benchMarks.HasBenchmarks())
            {
                return null;
            }

            var filtered = benchMarks.FilterByChannelAndRestrictor(channel, restrictor);

            // check for items
            if (filtered == null || !filtered.Any())
            {
                return null;
            }

            // need the primary (position) and secondary (diff) collections
            var diffs = filtered.Select(q => new { q.Position, Diff = System.Math.Abs(q.FlowRate - targetFlowRate) });

            // check for items
            if (diffs == null || !diffs.Any())
            {
                return null;
            }

            // Both sides of the target count, so a benchmark exactly on the target has diff 0 and
            // wins.
            double minDiff = diffs.Min(q => q.Diff);
            int closestPosition = diffs.First(q => q.Diff == minDiff).Position; // can have more than one with the closest difference

            return filtered.FirstOrDefault(q => q.Position == closestPosition);
        }

        /// <summary>
        /// Gets the flow rate benchmark by matching channel, restrictor, and position.
        /// </summary>
        /// <param name="benchMarks">The benchmarks.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="restrictor">The restrictor.</param>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        public static FlowRateBenchmarkItem GetFlowRateBenchmark(this IEnumerable<FlowRateBenchmarkItem> benchMarks,
            Channel channel, RestrictorTypes restrictor, int position)
        {
            // SingleOrDefault throws if more than one benchmark matches, so channel, restrictor
            // and position must be unique; a null collection also throws here.
            return benchMarks.SingleOrDefault(q => q.Channel == channel && q.Restrictor == restrictor && q.Position == position);
        }

        /// <summary>
        /// Gets the flow rate benchmark by matching channel, restrictor, and flowrate.
        /// </summary>
        /// <param name="benchMarks">The benchmarks.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="restrictor">The restrictor.</param>
        /// <param name="flowRate">The flowrate.</param>
        /// <returns></returns>
        public static FlowRateBenchmarkItem GetFlowRateBenchmark(this IEnumerable<FlowRateBenchmarkItem> benchMarks,
            Channel channel, RestrictorTypes restrictor, double flowRate)
        {
            // The match needs exact double equality, so a computed rate differing only by rounding
            // finds nothing. Duplicates throw.
            return benchMarks.SingleOrDefault(q => q.Channel == channel && q.Restrictor == restrictor && q.FlowRate == flowRate);
        }

        /// <summary>
        /// Gets the flow rate for a given position (by channel, restrictor, and position).
        /// </summary>
        /// <param name="benchMarks">The benchmarks.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="restrictor">The restrictor.</param>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        public static double? GetFlowRateForPosition(this IEnumerable<FlowRateBenchmarkItem> benchMarks,
            Channel channel, RestrictorTypes restrictor, int position)
        {
            // check for items
            if (!benchMarks.HasBenchmarks())
            {
                return null;
            }

            // Can throw on duplicate positions, as GetFlowRateBenchmark does.
            var benchmark = benchMarks.GetFlowRateBenchmark(channel, restrictor, position);

            // check for item
            if (benchmark == null)
            {
                return null;
            }

            return benchmark.FlowRate;
        }

        /// <summary>
        /// Determines whether the collection of benchmarks has any benchmarks.
        /// </summary>
        /// <param name="benchMarks">The benchmarks.</param>
        public static bool HasBenchmarks(this IEnumerable<FlowRateBenchmarkItem> benchMarks)
        {
            if (benchMarks != null && benchMarks.Any())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified benchmarks has flow rate benchmark.
        /// </summary>
        /// <param name="benchMarks">The benchmarks.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="restrictor">The restrictor.</param>
        /// <param name="position">The position.</param>
        public static bool HasFlowRateBenchmark(this IEnumerable<FlowRateBenchmarkItem> benchMarks, 
            Channel channel, RestrictorTypes restrictor, int position)
        {
            // Throws on a null collection, unlike the lookups guarded by HasBenchmarks.
            return benchMarks.Any(q => q.Channel == channel && q.Restrictor == restrictor && q.Position == position);
        }

        /// <summary>
        /// Determines whether the specified benchmarks has flow rate benchmark.
        /// </summary>
        /// <param name="benchMarks">The benchmarks.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="restrictor">The restrictor.</param>
        /// <param name="flowRate">The flow rate.</param>
        public static bool HasFlowRateBenchmark(this IEnumerable<FlowRateBenchmarkItem> benchMarks,
            Channel channel, RestrictorTypes restrictor, double flowRate)
        {
            // The match needs exact double equality on FlowRate.
            return benchMarks.Any(q => q.Channel == channel && q.Restrictor == restrictor && q.FlowRate == flowRate);
        }

        /// <summary>
        /// Gets the closest benchmark to the current position.
        /// </summary>
        /// <param name="benchMarks">The benchmarks.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="restrictor">The restrictor.</param>
        /// <param name="currentPosition">The current position.</param>
        public static FlowRateBenchmarkItem GetClosestBenchmarkToCurrentPosition(this IEnumerable<FlowRateBenchmarkItem> benchMarks,
            Channel channel, RestrictorTypes restrictor, int currentPosition)
        {
            // check for items
            if (!benchMarks.HasBenchmarks())
            {
                return null;
            }

            var filtered = benchMarks.FilterByChannelAndRestrictor(channel, restrictor);

            // check for items
            if (filtered == null || !filtered.Any())
            {
                return null;
            }

            // need the primary (position) and secondary (diff) collections
            var diffs = filtered.Select(q => new { q.Position, DiffFromCurrent = System.Math.Abs(q.Position - currentPosition) });

            // check for items
            if (diffs == null || !diffs.Any())
            {
                return null;
            }

            // Example: current position 12 with benchmarks at 10 and 14 gives minDiff 2; the first
            // of the two in collection order is chosen.
            int minDiff = diffs.Min(q => q.DiffFromCurrent);
            int closestPosition = diffs.FirstOrDefault(q => q.DiffFromCurrent == minDiff).Position; // can have more than one with the closest difference

            return filtered.FirstOrDefault(q => q.Position == closestPosition);
        }
    }
}

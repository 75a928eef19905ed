/*
 * Estimates the motor step position that should give a channel's current flow rate from recorded
 * flow-rate benchmarks, and decides whether the actual position is far enough off to need
 * adjustment. Every method reads and writes one PositionAdjustmentData, which carries the inputs,
 * each intermediate value and a Details log of the decisions made. SetProjectedPositionForFlowRate
 * tries its cases in a fixed order: zero flow, exact benchmark match, missing neighbour
 * benchmarks, identical neighbours, and then linear interpolation between the closest benchmarks
 * below and above.
 */
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.FlowRateBenchmarks.Models;
using BelradorFP.Enums;
using System;
using System.Collections.Generic;


namespace Norlanex.Infrastructure.Utils.PositionAdjustment
{
    internal static class CurrentPositionAdjustmentHelper
    {
        /// <summary>
        /// This is the fallback projection when no lower benchmark exists, and the floor that
        /// interpolated projections are raised to.
        /// </summary>
        private const int MAX_DEFAULT_POSITION_FOR_POSITIVE_OFF = 2000;
        /// <summary>
        /// A 1% tolerance: against a projected 5000, a current 4950 gives exactly 1% and needs no
        /// adjustment, while a current 4900 gives 2% and does.
        /// </summary>
        private const double NEEDS_ADJUSTMENT_PERCENT_DELTA_THRESHOLD = .01;

        /// <summary>
        /// When adjustment is needed the projection runs twice, once inside SetNeedsAdjustment to
        /// measure the delta and again here, so the data ends with the projection set.
        /// </summary>
        internal static void SetProjectedPositionIfNecessary(PositionAdjustmentData data)
        {
            SetNeedsAdjustment(data);

            if (!data.NeedsAdjustment)
            {
                // The projection is cleared so that callers can use HasValue alone to tell whether
                // a move is wanted.
                data.ProjectedPosition = null;
                return;
            }

            SetProjectedPositionForFlowRate(data);
        }

        /// <summary>
        /// On invalid input the projection returns without writing anything, so ProjectedPosition
        /// stays as it was (null on a fresh data object), and SetNeedsAdjustment then reports it as
        /// not found.
        /// </summary>
        private static bool AreParametersValid(IEnumerable<FlowRateBenchmarkItem> benchMarks, double currentFlowRate)
        {
            if (!benchMarks.HasBenchmarks())
            {
                return false;
            }

            if (currentFlowRate < 0d)
            {
                return false;
            }

            return true;
        }

        private static void SetNeedsAdjustment(PositionAdjustmentData data)
        {
            SetProjectedPositionForFlowRate(data);

            if (!data.ProjectedPosition.HasValue)
            {
                data.Details.Add($"Could not find projected position in current benchmarks");
                data.NeedsAdjustment = false;
                return;
            }

            // The delta is taken relative to the projected position: a current 4900 against a
            // projected 5000 gives |1 - 0.98| = 0.02.
            data.PercentDeltaFromProjectedPosition = Math.Abs(1d - ((double)data.CurrentPosition / (double)data.ProjectedPosition.Value));

            if (data.PercentDeltaFromProjectedPosition > NEEDS_ADJUSTMENT_PERCENT_DELTA_THRESHOLD)
            {
                data.Details.Add($"Current position % delta of {data.PercentDeltaFromProjectedPosition.ToString("P2")} is greater than {NEEDS_ADJUSTMENT_PERCENT_DELTA_THRESHOLD.ToString("P2")}, position needs adjustment.");
                data.NeedsAdjustment = true;
                return;
            }

            data.Details.Add($"Current position % delta of {data.PercentDeltaFromProjectedPosition.ToString("P2")} is less than or equal to {NEEDS_ADJUSTMENT_PERCENT_DELTA_THRESHOLD.ToString("P2")}, position does not need adjustment.");
            data.NeedsAdjustment = false;
        }

        /// <summary>
        /// Each branch that sets ProjectedPosition also adds one Details entry. The interpolation
        /// guards add a message without setting it, and invalid parameters add nothing.
        /// </summary>
        internal static void SetProjectedPositionForFlowRate(PositionAdjustmentData data)
        {
            if (!AreParametersValid(data.Benchmarks, data.CurrentFlowRate))
            {
                return;
            }

            // Zero flow skips interpolation. It uses the highest no-flow benchmark's position, or
            // the default constant when there is no such benchmark.
            if (data.CurrentFlowRate == 0d)
            {
                var zeroFlowBench = data.Benchmarks.GetHighestNoFlowBenchmark(data.Channel, data.Restrictor);

                if (zeroFlowBench == null)
                {
                    data.ProjectedPosition = MAX_DEFAULT_POSITION_FOR_POSITIVE_OFF;
                    data.Details.Add($"Current flow rate is 0 and no zero flow benchmarks were found, setting projected position to default positive off position");
                    return;
                }

                data.ProjectedPosition = zeroFlowBench.Position;
                data.Details.Add($"Current flow rate is 0 setting position to highest recorded no flow benchmark position");
                return;
            }

            //Look for an exact match in the benchmark collection
            if (data.Benchmarks.HasFlowRateBenchmark(data.Channel, data.Restrictor, data.CurrentFlowRate))
            {
                data.ProjectedPosition = data.Benchmarks.GetFlowRateBenchmark(data.Channel, data.Restrictor, data.CurrentFlowRate).Position;
                data.Details.Add($"Found exact match in benchmarks");
                return;
            }

            //Get nearest benchmarks above and below the current flow rate
            data.ClosestBenchmarkBelowCurrentFlowRate = data.Benchmarks.GetClosestBenchmarkBelowTargetFlowRate(data.Channel, data.Restrictor, data.CurrentFlowRate);
            // Both neighbours are stored on data before any fallback, so ToString reports them
            // even when a default ends the projection.
            data.ClosestBenchmarkAboveCurrentFlowRate = data.Benchmarks.GetClosestBenchmarkAboveTargetFlowRate(data.Channel, data.Restrictor, data.CurrentFlowRate);

            //If there is not a bench below, then get one of the no flow benchmarks
            if (data.ClosestBenchmarkBelowCurrentFlowRate == null)
            {
                // A no-flow benchmark then serves as the lower anchor, so flows below the lowest
                // flowing benchmark interpolate up from it.
                data.ClosestBenchmarkBelowCurrentFlowRate = data.Benchmarks.GetHighestNoFlowBenchmark(data.Channel, data.Restrictor);
            }

            //If there is not a bench below still then default
            if (data.ClosestBenchmarkBelowCurrentFlowRate == null)
            {
                data.ProjectedPosition = MAX_DEFAULT_POSITION_FOR_POSITIVE_OFF;
                data.Details.Add($"Closest benchmark Below {data.CurrentFlowRate.ToString("N3")} cc/min could not be found, setting projected position to default positive off position");
                return;
            }

            //Still no bench above, default to max
            if (data.ClosestBenchmarkAboveCurrentFlowRate == null)
            {
                // Without a higher benchmark the projection goes straight to MaxStepPosition
                // instead of extrapolating.
                data.ProjectedPosition = data.MaxStepPosition;
                data.Details.Add($"Closest benchmark Above {data.CurrentFlowRate.ToString("N3")} cc/min could not be found, setting projected position to maximum step position");
                return;
            }

            //If the nearest bench below equals bench above the get the flow rate nearest bench position (this can be difference here do to on a no flow bench, but near with a non 0 bench)
            if (data.ClosestBenchmarkBelowCurrentFlowRate == data.ClosestBenchmarkAboveCurrentFlowRate)
            {
                data.ProjectedPosition = data.ClosestBenchmarkAboveCurrentFlowRate.Position;
                data.Details.Add($"Closest benchmarks above and below are the same, returning the position of the closest benchmark above current flow rate");
                return;
            }

            SetProjectedPositionFromBenchmarks(data);
        }

        /// <summary>
        /// Interpolates linearly up from the benchmark below. For example, with the lower benchmark
        /// at 1.0 cc/min and 3000 steps, the upper at 2.0 cc/min and 5000 steps, and a current flow
        /// of 1.25, the step range is 2000, the flow range 1.0, the delta 0.25 and the ratio 0.25,
        /// giving 500 steps and a projection of 3500.
        /// </summary>
        private static void SetProjectedPositionFromBenchmarks(PositionAdjustmentData data)
        {
            //Calculate the step range between bench above and below 
            data.BenchmarkStepRange = Math.Abs(data.ClosestBenchmarkAboveCurrentFlowRate.Position - data.ClosestBenchmarkBelowCurrentFlowRate.Position);

            //Calculate the flow rate wide between bench above and below            
            data.BenchmarkFlowRateRange = Math.Abs(data.ClosestBenchmarkAboveCurrentFlowRate.FlowRate - data.ClosestBenchmarkBelowCurrentFlowRate.FlowRate);

            // Both range guards return without setting ProjectedPosition; a zero flow range would
            // also be a divisor below.
            if (data.BenchmarkStepRange == 0)
            {
                data.Details.Add($"Invalid Benchmark step range.  Must be a non-zero value.  Could not set projected position from benchmarks");
                return;
            }

            if (data.BenchmarkFlowRateRange == 0d)
            {
                data.Details.Add($"Invalid Benchmark flow rate range.  Must be a non-zero value.  Could not set projected position from benchmarks");
                return;
            }

            //Calculate the current Flow Rate delta from the bench below
            data.FlowRateDeltaFromClosestBenchmarkBelowToCurrentFlowRate = Math.Abs(data.ClosestBenchmarkBelowCurrentFlowRate.FlowRate - data.CurrentFlowRate);

            //Determnie ratio of this delta to the entire flow rate wide
            data.RatioOfFlowRateDeltaToBenchmarkFlowRateRange = data.FlowRateDeltaFromClosestBenchmarkBelowToCurrentFlowRate / data.BenchmarkFlowRateRange;

            // The ratio is zero only when the current flow equals the lower benchmark's flow; the
            // projection is left unset in that case.
            if (data.RatioOfFlowRateDeltaToBenchmarkFlowRateRange == 0d)
            {
                data.Details.Add($"Invalid ratio of flow rate delta to benchmark flow rate range.  Must be a non-zero value.  Could not set projected position from benchmarks");
                return;
            }

            try
            {
                //Get the steps to move from the bench below, set the current position to this value
                data.StepsToAddToClosestBenchmarkBelowPosition = Convert.ToInt32(data.RatioOfFlowRateDeltaToBenchmarkFlowRateRange * data.BenchmarkStepRange);
            }
            catch
            {
                data.Details.Add($"Getting steps to move from bench below failed.  Step value overflow.  Could not set projected position from benchmarks");
                return;
            }

            // The steps are always added to the lower benchmark's position, since the absolute
            // ranges make them non-negative.
            data.ProjectedPosition = data.ClosestBenchmarkBelowCurrentFlowRate.Position + data.StepsToAddToClosestBenchmarkBelowPosition;

            // The floor is applied first and MaxStepPosition second, so when MaxStepPosition is
            // below the floor the result ends at MaxStepPosition.
            if (data.ProjectedPosition < MAX_DEFAULT_POSITION_FOR_POSITIVE_OFF)
            {
                data.ProjectedPosition = MAX_DEFAULT_POSITION_FOR_POSITIVE_OFF;
            }

            if (data.ProjectedPosition > data.MaxStepPosition)
            {
                data.ProjectedPosition = data.MaxStepPosition;
            }
        }
    }
}

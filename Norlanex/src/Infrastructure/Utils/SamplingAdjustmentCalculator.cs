/*
 * Works out the direction and step count of the next CS1200 move toward a target flow rate and
 * stores them on SamplingParameters. With benchmarks, it projects the position for the target flow
 * and moves from the current position toward it. Without benchmarks, or when no projection
 * results, it scales the move by the relative flow-rate error. Both paths clamp non-zero moves to
 * between 25 and 8000 steps.
 */
using Norlanex.Infrastructure.Utils.PositionAdjustment;
using Norlanex.Modules.Sampling.Process.Parameters;
using BelradorFP.Enums;
using System;


namespace Norlanex.Infrastructure.Utils
{
    internal static class SamplingAdjustmentCalculator
    {
        private const int DEFAULT_MAX_STEP_SAMPLE_ADJUSTMENT = 8000;
        private const int MIN_STEP_SAMPLE_ADJUSTMENT = 25;

        internal static void SetSampleAdjustment(SamplingParameters parameters, int currentPosition)
        {
            if (parameters.FlowRateBenchmarksViewModel.HasBenchmarks)
            {
                SetSampleAdjustmentUsingPosition(parameters, currentPosition);
            }
            else
            {
                SetSampleAdjustmentUsingFlowRate(parameters);
            }

            DebugPrintOut(parameters);
        }

        private static double CalculatePercentDelta(double currentRate, double targetRate)
        {
            // The fraction by which the current rate differs from the target: 0.9 against 1.0
            // gives 0.1.
            return Math.Abs(1d - (currentRate / targetRate));
        }

        private static int CalculateStepsToMoveUsingFlowRate(double percentDeltaFromTarget)
        {
            // A 100% error maps to the full 8000-step ceiling. A delta of 0.1 gives 800 steps,
            // 0.002 gives 16, which is raised to 25, and 0.00005 gives 0.4, which rounds to 0 and
            // means no move.
            var steps = Convert.ToInt32(percentDeltaFromTarget * DEFAULT_MAX_STEP_SAMPLE_ADJUSTMENT);

            if (steps == 0)
            {
                return steps;
            }

            if (steps > DEFAULT_MAX_STEP_SAMPLE_ADJUSTMENT)
            {
                steps = DEFAULT_MAX_STEP_SAMPLE_ADJUSTMENT;
            }

            if (steps < MIN_STEP_SAMPLE_ADJUSTMENT)
            {
                steps = MIN_STEP_SAMPLE_ADJUSTMENT;
            }

            return steps;
        }

        private static int CalculateStepsToMoveUsingPosition(int currentPosition, int targetPosition)
        {
            // A gap of 10 steps becomes 25, a gap of 12000 becomes 8000, and equal positions give
            // 0.
            var steps = Math.Abs(currentPosition - targetPosition);

            if (steps == 0)
            {
                return steps;
            }

            if (steps > DEFAULT_MAX_STEP_SAMPLE_ADJUSTMENT)
            {
                steps = DEFAULT_MAX_STEP_SAMPLE_ADJUSTMENT;
            }

            if (steps < MIN_STEP_SAMPLE_ADJUSTMENT)
            {
                steps = MIN_STEP_SAMPLE_ADJUSTMENT;
            }

            return steps;
        }

        private static void DebugPrintOut(SamplingParameters parameters)
        {
        }

        private static CS1200SpinDirections GetNextMoveDirectionUsingFlowRate(double currentRate, double targetRate)
        {
            // Equal rates fall through to counter-clockwise, but the step count is 0 in that case.
            return currentRate > targetRate
                ? CS1200SpinDirections.Clockwise
                : CS1200SpinDirections.CounterClockwise;
        }

        private static CS1200SpinDirections GetNextMoveDirectionUsingPosition(int currentPosition, int targetPosition)
        {
            return currentPosition > targetPosition
                ? CS1200SpinDirections.Clockwise
                : CS1200SpinDirections.CounterClockwise;
        }

        private static void SetCS1200AdjustmentParametersUsingFlowRate(SamplingParameters parameters, double percentDelta)
        {
            parameters.NextMoveDirection = GetNextMoveDirectionUsingFlowRate(parameters.LastRecordedFlowRate, parameters.TargetFlowRate);
            parameters.CS1200StepsToMove = CalculateStepsToMoveUsingFlowRate(percentDelta);
        }

        private static void SetCS1200AdjustmentParametersUsingPosition(SamplingParameters parameters, int currentPosition, int targetPosition)
        {
            parameters.NextMoveDirection = GetNextMoveDirectionUsingPosition(currentPosition, targetPosition);
            parameters.CS1200StepsToMove = CalculateStepsToMoveUsingPosition(currentPosition, targetPosition);
        }

        private static void SetSampleAdjustmentUsingFlowRate(SamplingParameters parameters)
        {
            var percentDelta = CalculatePercentDelta(parameters.LastRecordedFlowRate, parameters.TargetFlowRate);
            SetCS1200AdjustmentParametersUsingFlowRate(parameters, percentDelta);
        }

        private static void SetSampleAdjustmentUsingPosition(SamplingParameters parameters, int currentPosition)
        {
            try
            {
                // TargetFlowRate goes into the current-flow slot, so the projection is the
                // position expected to give the target flow; the id is fixed at 1.
                var data = new PositionAdjustmentData(1, parameters.Channel, parameters.ChannelConfiguration.Restrictor, parameters.FlowRateBenchmarksViewModel.Collection, parameters.TargetFlowRate, currentPosition, parameters.ChannelConfiguration.MaxStepPosition);
                CurrentPositionAdjustmentHelper.SetProjectedPositionForFlowRate(data);

                // When the helper sets no projection, the flow-rate path still produces a move.
                if (data.ProjectedPosition.HasValue)
                {
                    SetCS1200AdjustmentParametersUsingPosition(parameters, currentPosition, data.ProjectedPosition.Value);
                }
                else
                {
                    SetSampleAdjustmentUsingFlowRate(parameters);
                }
            }
            catch (Exception ex)
            {
                // After an exception is logged, the parameters keep whatever values they held when
                // it was thrown.
                Belrador.Logging.DebugLog.WriteToLog(Directories.Paths.Current.Logs, ex);
            }
        }
    }
}

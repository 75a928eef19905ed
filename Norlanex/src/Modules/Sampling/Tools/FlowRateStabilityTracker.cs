/*
 * Judges flow stability from a rolling window of the last readingCount changes between successive
 * readings. Each AddFlowRate after the first queues whether the change from the previous rate
 * stayed within threshold, and drops the oldest result once the window overflows. IsStable is
 * recomputed on every call and stays false until the window is full.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norlanex.Modules.Sampling.Tools
{
    /// <summary>
    /// Flow is stable once, of the last readingCount changes between successive flow rates, at
    /// least stableFraction stayed within threshold (a relative change, 0.01 = 1%).
    /// </summary>
    public sealed class FlowRateStabilityTracker
    {
        private readonly double _Threshold;
        private readonly double _StableFraction;
        private readonly int _ReadingCount;
        private readonly Queue<bool> _IsChangeWithinThreshold = new Queue<bool>();
        private double? _PreviousFlowRate;

        public FlowRateStabilityTracker(double threshold, double stableFraction, int readingCount)
        {
            _Threshold = threshold;
            _StableFraction = stableFraction;
            _ReadingCount = readingCount;
        }

        public bool IsStable { get; private set; }

        public void AddFlowRate(double flowRate)
        {
            if (_PreviousFlowRate.HasValue)
            {
                // The first reading only sets the previous rate, so the window needs readingCount
                // + 1 readings to fill.
                _IsChangeWithinThreshold.Enqueue(GetIsWithinThreshold(flowRate, _PreviousFlowRate.Value));

                if (_IsChangeWithinThreshold.Count > _ReadingCount)
                {
                    _IsChangeWithinThreshold.Dequeue();
                }
            }

            _PreviousFlowRate = flowRate;
            // With readingCount 10 and stableFraction 0.8, at least 8 of the last 10 changes must
            // be within threshold; 7 fails because 7 >= 8.0 is false.
            IsStable = _IsChangeWithinThreshold.Count >= _ReadingCount
                && _IsChangeWithinThreshold.Count(q => q) >= _StableFraction * _ReadingCount;
        }

        /// <summary>
        /// From zero only another zero counts as unchanged.
        /// </summary>
        private bool GetIsWithinThreshold(double flowRate, double previousFlowRate)
        {
            if (previousFlowRate == 0)
            {
                return flowRate == 0;
            }

            // With threshold 0.01, going from 100 to 100.5 gives |1.005 − 1| = 0.005, which is
            // within threshold; going from 100 to 98 gives 0.02, which is not.
            return Math.Abs((flowRate / previousFlowRate) - 1) <= _Threshold;
        }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace Norlanex.Models.FlowMonitor
{
    /// <summary>
    /// This logic will detect if a series of decreasing flow rate changes are detected, which is an 
    /// indication that the sample has finished due to the pressure equalizing.
    /// </summary>
    public sealed class FlowRateIncreaseTracker
    {
        private const double MAX_NOT_INCREASING_COUNT = 1;
        private const double MIN_COUNT_TO_CHECK_TARGET_FLOW = 1;
        private readonly double _ExpectedIncreaseRate;
        private readonly List<double> _FlowRateDeltas = new List<double>();
        private double? _PreviousFlowRate;
        private readonly double _TargetFlowRate;
        public FlowRateIncreaseTracker(double targetFlowRate, double expectedIncreaseRate = 10.0)
        {
            _TargetFlowRate = targetFlowRate;
            _ExpectedIncreaseRate = expectedIncreaseRate;
            IsIncreasing = true;
        }

        public bool IsIncreasing { get; private set; }

        public void AddFlowRate(double flowRate)
        {
            _FlowRateDeltas.Add(GetFlowRateDelta(flowRate));
            IsIncreasing = GetIsIncreasing();
        }

        /// <summary>
        /// This is the incorrect calculation for this logic, but it is what the Norlanex was historically using.  Do not edit.
        /// </summary>
        private double GetDelta(double currentFlow, double previousFlow)
        {
            if (currentFlow == 0 && previousFlow == 0)
            {
                return 0;
            }
            if (previousFlow == 0 && currentFlow > 0)
            {
                return 100;
            }
            return (1 - (currentFlow / previousFlow)) * 100;
        }

        private double GetFlowRateDelta(double flowRate)
        {
            if (_PreviousFlowRate == null)
            {
                _PreviousFlowRate = flowRate;
                return 100;
            }
            var delta = GetDelta(flowRate, _PreviousFlowRate.Value);
            _PreviousFlowRate = flowRate;
            return delta;
        }

        /// <summary>
        /// Used to enforce that when a sample is completing, we don't stop increasing deltas if the flow rate 
        /// is above the required flow rate.
        /// </summary>
        private bool GetIsFlowRateOverTarget()
        {
            if (_FlowRateDeltas.Count < MIN_COUNT_TO_CHECK_TARGET_FLOW)
            {
                return false;
            }
            if (_PreviousFlowRate > _TargetFlowRate)
            {
                return true;
            }
            return false;
        }

        private bool GetIsIncreasing()
        {
            if (!_FlowRateDeltas.Any())
            {
                return true;
            }
            if (_FlowRateDeltas.Count() < MIN_COUNT_TO_CHECK_TARGET_FLOW)
            {
                return true;
            }
            byte notIncreasingCount = 0;
            if (GetIsFlowRateOverTarget())
            {
                return false;
            }
            foreach (var delta in _FlowRateDeltas)
            {
                if (delta < _ExpectedIncreaseRate)
                {
                    notIncreasingCount++;
                }
                else
                {
                    notIncreasingCount = 0;
                }
            }
            if (notIncreasingCount > MAX_NOT_INCREASING_COUNT)
            {
                return false;
            }
            return true;
        }
    }
}

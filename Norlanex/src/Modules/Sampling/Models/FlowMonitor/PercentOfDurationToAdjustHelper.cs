/*
 * Chooses how many flow readings to wait for before the next adjustment, based on how far the most
 * recent sampling adjustment was from its target. The private method turns the deviation into a
 * band, and a fixed table turns the band into a reading count: the farther off target, the fewer
 * readings. With no adjustments yet, the wait is the longest.
 */
using Norlanex.Modules.Sampling.Models.Diagnostics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Norlanex.Modules.Sampling.Models.FlowMonitor
{
    internal static class PercentOfDurationToAdjustHelper
    {
        #region Constants
        private const int
           NUMBER_READINGS_FIVE_PERCENT_OF_TOTAL_DURATION = 4,
           NUMBER_READINGS_FOUR_PERCENT_OF_TOTAL_DURATION = 3,
           NUMBER_READINGS_ONE_PERCENT_OF_TOTAL_DURATION = 1,
           NUMBER_READINGS_THREE_PERCENT_OF_TOTAL_DURATION = 2,
           NUMBER_READINGS_TWO_PERCENT_OF_TOTAL_DURATION = 2;

        private const double PERCENT_DELTA_ALMOST_ON_TARGET = 0.5,
            PERCENT_DELTA_FAR_OFF_TARGET = 10,
            PERCENT_DELTA_NEAR_TARGET = 1,
            PERCENT_DELTA_OFF_TARGET = 5;
        #endregion

        #region Fields

        /// <summary>
        /// Every enum value has an entry, so the indexer in GetNumberOfReadingsBeforeAdjusting
        /// cannot miss: one through five percent map to 1, 2, 2, 3 and 4 readings.
        /// </summary>
        private static readonly ReadOnlyDictionary<PercentOfDuration, int>
            _NumberOfReadingsByPercentOfDuration = new ReadOnlyDictionary<PercentOfDuration, int>(
                new Dictionary<PercentOfDuration, int>
                {
                    {PercentOfDuration.OnePercent, NUMBER_READINGS_ONE_PERCENT_OF_TOTAL_DURATION },
                    {PercentOfDuration.TwoPercent, NUMBER_READINGS_TWO_PERCENT_OF_TOTAL_DURATION },
                    {PercentOfDuration.ThreePercent,NUMBER_READINGS_THREE_PERCENT_OF_TOTAL_DURATION },
                    {PercentOfDuration.FourPercent, NUMBER_READINGS_FOUR_PERCENT_OF_TOTAL_DURATION },
                    {PercentOfDuration.FivePercent, NUMBER_READINGS_FIVE_PERCENT_OF_TOTAL_DURATION}
                });

        private enum PercentOfDuration
        {
            OnePercent,
            TwoPercent,
            ThreePercent,
            FourPercent,
            FivePercent
        }
        #endregion

        #region Public Methods

        internal static int GetNumberOfReadingsBeforeAdjusting(
            IEnumerable<SamplingAdjustmentData> samplingAdjustments)
        {
            var percentOfDuration
                = GetPercentOfDurationToAdjust(samplingAdjustments);

            return _NumberOfReadingsByPercentOfDuration[percentOfDuration];
        }
        #endregion

        #region Methods

        private static PercentOfDuration GetPercentOfDurationToAdjust(
            IEnumerable<SamplingAdjustmentData> samplingAdjustments)
        {
            // An empty history leaves nothing to measure, so the five-percent band (4 readings) is
            // used. A null argument throws from Any.
            if (!samplingAdjustments.Any())
            {
                return PercentOfDuration.FivePercent;
            }

            //get the latest adjustment data
            var lastAdjustmentId = samplingAdjustments.Max(q => q.Id);
            var lastAdjustment = samplingAdjustments.FirstOrDefault(q => q.Id == lastAdjustmentId);

            // Non-positive rates skip the ratio, since a current rate of zero would divide by
            // zero. They fall to the shortest wait, 1 reading.
            if (lastAdjustment.CurrentFlowRate <= 0)
            {
                return PercentOfDuration.OnePercent;
            }

            else if (lastAdjustment.TargetFlowRate <= 0)
            {
                return PercentOfDuration.OnePercent;
            }

            // Deviation is measured relative to the current rate, not the target. Target 100 and
            // current 95 give |1 - 1.0526| * 100 = 5.26, which is the two-percent band and 2
            // readings; current 99.6 gives 0.40 and 4 readings.
            var percentDelta
                = Math.Abs(1 - (lastAdjustment.TargetFlowRate / lastAdjustment.CurrentFlowRate)) * 100.00;

            // Bands are checked from the largest deviation down, each bound inclusive: 10 or more,
            // then 5, 1 and 0.5. Anything below 0.5 falls through to five percent.
            if (percentDelta >= PERCENT_DELTA_FAR_OFF_TARGET)
            {
                return PercentOfDuration.OnePercent;
            }

            else if (percentDelta >= PERCENT_DELTA_OFF_TARGET)
            {
                return PercentOfDuration.TwoPercent;
            }

            else if (percentDelta >= PERCENT_DELTA_NEAR_TARGET)
            {
                return PercentOfDuration.ThreePercent;
            }

            else if (percentDelta >= PERCENT_DELTA_ALMOST_ON_TARGET)
            {
                return PercentOfDuration.FourPercent;
            }

            return PercentOfDuration.FivePercent;
        }
        #endregion
    }
}

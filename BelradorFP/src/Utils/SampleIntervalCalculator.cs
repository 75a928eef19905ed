using System;

namespace BelradorFP.Utils
{
    public static class SampleIntervalCalculator
    {
        /// <summary>
        /// One count of the 12-bit pressure converter over 0 to 15 psia.
        /// </summary>
        private const double PRESSURE_RESOLUTION_PSI = 15d / 4095d;
        private const double STANDARD_ATMOSPHERE_PSIA = 14.696;

        /// <summary>
        /// Seconds over which a flow rate is taken from the pressure rise of the volume: long enough
        /// that one count of the pressure converter is no more than the given share
        /// (constantClockLimitPercentOfMaxFlow, e.g. 0.05) of the rise the target flow makes in that
        /// time. The rise per minute is atmosphere x flow / volume (standard atmosphere, as no reading
        /// is passed). For example 6000 mL at 66 cc/min with 0.05 gives about 27 s; 5 mL at 2 cc/min
        /// with 0.02 gives under 2 s. The volume is capped at the largest
        /// expected sample volume, and the interval is at least minSampleIntervalSeconds.
        /// </summary>
        public static double GetSampleIntervalSeconds(double totalVolumeML, double targetFlowRate, double constantClockLimitPercentOfMaxFlow,
            double maxExpectedSampleVolumeML = 28800, double minSampleIntervalSeconds = 1)
        {
            if (targetFlowRate <= 0 || constantClockLimitPercentOfMaxFlow <= 0)
            {
                return minSampleIntervalSeconds;
            }

            var volumeML = Math.Min(totalVolumeML, maxExpectedSampleVolumeML);
            var minutes = PRESSURE_RESOLUTION_PSI / constantClockLimitPercentOfMaxFlow * volumeML / (STANDARD_ATMOSPHERE_PSIA * targetFlowRate);
            return Math.Max(minutes * 60, minSampleIntervalSeconds);
        }
    }
}

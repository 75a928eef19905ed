/*
 * Holds the state shared by the CS1200 calibration steps and sub-processes for one command: the
 * flags and results they set, the benchmark view model, and a table of step positions to
 * benchmark. The table is built once in the constructor from the channel's maximum step position,
 * stepping down 1000 positions at a time.
 */
namespace Norlanex.Modules.CS1200Calibration.Process.Parameters
{
    using Norlanex.Modules.Configuration.Models;
    using Norlanex.Infrastructure.Enums;
    using Norlanex.Infrastructure.Process.Parameters;
    using Norlanex.Modules.FlowRateBenchmarks.Models;
    using Norlanex.Modules.FlowRateBenchmarks.ViewModels;
    using System.Collections.Generic;
    using BelradorFP.Enums;
    using BelradorFP.Modules.FlowRate.Models;
    using BelradorFP.Modules.StepStatus.Models;

    internal class CS1200CalibrationParameters : ProcessParametersBase
    {
        private const int LOWEST_POSITION_TO_MEASURE = 2000;

        private const int SMALL_MEASUREMENT_INTERVAL = 500;
        private const int LARGE_MEASUREMENT_INTERVAL = 1000;

        private const int USE_LARGE_INTERVAL_UPPER_THRESHOLD = 18000;
        private const int USE_LARGE_INTERVAL_LOWER_THRESHOLD = 6000;

        internal CS1200CalibrationParameters(
            IConfiguration configuration, 
            Channel channel,
            Belrador.Common.Modules.Process.IProcessStatusPublisher processStatusPublisher,
            FlowRateBenchmarksViewModel flowRateBenchmarksViewModel)
            : base(configuration, channel, processStatusPublisher)
        {
            this.FlowRateBenchmarksViewModel = flowRateBenchmarksViewModel;

            // Runs after the base constructor, whose ChannelConfiguration supplies the top
            // position.
            this.IsBenchmarkMeasuredByPosition = this.CreateIsBenchmarkMeasuredByStepPositionDictionary(
                this.ChannelConfiguration.MaxStepPosition);
        }

        /// <summary>
        /// Keys are step positions, and every value starts false. The first key is the top position
        /// itself, and each later pass subtracts the interval. The loop test comes before the
        /// subtraction, so the last key can be at or below 2000: a top of 4500 gives 4500, 3500,
        /// 2500, 1500. A top of 2000 or less gives an empty table. Keys strictly decrease, so Add
        /// never meets a duplicate.
        /// </summary>
        private Dictionary<int, bool> CreateIsBenchmarkMeasuredByStepPositionDictionary(int highestPositionToMeasure)
        {
            int i = highestPositionToMeasure;
            var isBenchmarkMeasuredByPosition = new Dictionary<int, bool>();
            int n = 0;

            // First Time
            var isFirstIteration = true;

            while (i > LOWEST_POSITION_TO_MEASURE)
            {
                n = i;

                if (isFirstIteration)
                {
                    isFirstIteration = false;
                }
                else
                {
                    i = n - this.GetMeasurementInterval(i);
                }

                isBenchmarkMeasuredByPosition.Add(i, false);
            }

            return isBenchmarkMeasuredByPosition;
        }

        /// <summary>
        /// Returns 1000 for every position.
        /// </summary>
        private int GetMeasurementInterval(int position)
        {
            return LARGE_MEASUREMENT_INTERVAL;
        }

        /// <summary>
        /// Get-only, but the dictionary itself can still be changed through this reference.
        /// </summary>
        internal Dictionary<int, bool> IsBenchmarkMeasuredByPosition { get; }

        internal FlowRateBenchmarksViewModel FlowRateBenchmarksViewModel { get; set; }

        /// <summary>
        /// Set to true by the FLOWRATE BENCHMARKS command before its sub-process runs; other
        /// commands leave it false.
        /// </summary>
        internal bool IsFlowRateBenchMark { get; set; }

        internal double? PreviousFlowRate { get; set; }

        internal bool IsMaxFlowRateTooSlow { get; set; }

        internal bool IsMaxFlowRateTooFast { get; set; }

        internal bool IsMinFlowRateTooFast { get; set; }

        internal bool IsFlowRateTooFastToMeasure { get; set; }

        internal string ErrorMessage { get; set; }

        internal bool IsMotorStalling { get; set; }

        /// <summary>
        /// Read by CS1200CalibrationProcess after the benchmark-setting sub-process; if this or
        /// IsMotorStalling is true, FindCalibratedStepPosition is skipped.
        /// </summary>
        internal bool AreAllBenchmarksSetAbort { get; set; }

        internal bool Errored { get; set; }

        internal bool IsInitialBallastCheck { get; set; }

        internal List<KeyValuePair<int, double>> OrderedFlowRateByStepPosition { get; set; }

        internal BallastTypes RequiredBallast { get; set; }

        internal FlowRateBenchmarkItem LastBenchmarkMeasured { get; set; }

        internal double SampleIntervalSecs { get; set; }

        internal RestrictorTypes Restrictor { get; set; }
    }
}

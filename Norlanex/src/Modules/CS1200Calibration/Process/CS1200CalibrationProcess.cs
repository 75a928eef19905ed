/*
 * Runs the CS1200 calibration commands for one channel. A text command is upper-cased and matched
 * against five fixed strings. Each match builds a fresh CS1200CalibrationParameters, and the steps
 * or sub-processes it runs share that one object. The parameters come from a shallow clone of the
 * configuration, with a total volume worked out from the assembly and a ballast and a sample
 * interval derived from that volume. The ballast is either fixed by the command or, for benchmark
 * work, the last value received on RequiredBallastChangedEvent for this channel.
 */
namespace Norlanex.Modules.CS1200Calibration.Process
{
    using System;
    using System.Collections.Generic;

    using Belrador.Logging;
    using Norlanex.Infrastructure.Enums;
    using Norlanex.Infrastructure.Events;
    using Norlanex.Infrastructure.Extensions;
    using Norlanex.Modules.CS1200Calibration.Process.Parameters;
    using Norlanex.Modules.CS1200Calibration.Process.Steps;
    using Norlanex.Modules.CS1200Calibration.Process.SubProcesses;
    using Norlanex.Modules.Configuration.Models;
    using Norlanex.Modules.Configuration.Models.Channel;
    using Norlanex.Modules.FlowRateBenchmarks.ViewModels;
    using Norlanex.Infrastructure.Process;
    using Norlanex.Models.Core;
    using BelradorFP.Modules.StepStatus.Models;
    using BelradorFP.Utils;

    using Norlanex.Properties;
    using BelradorFP.Extensions;
using BelradorFP.Enums;

    internal sealed class CS1200CalibrationProcess : E1900ProcessBase<CS1200CalibrationParameters>
    {
        /// <summary>
        /// Precision handed to SampleIntervalCalculator, together with the total volume and target
        /// flow rate, when BuildParameters works out the sample interval.
        /// </summary>
        private const double FLOWRATE_SAMPLE_PRECISION = 0.02;

        /// <summary>
        /// PerformProcess upper-cases the incoming argument before comparing it, so these strings
        /// must stay upper case to be reachable. The case of the argument does not matter: "measure
        /// flow" selects the same branch as "MEASURE FLOW".
        /// </summary>
        private const string MEASURE_FLOW_COMMAND_PARAMETER = "MEASURE FLOW";
        private const string CLEAR_BENCHMARKS = "CLEAR BENCHMARKS";
        private const string MEASURE_FLOW_W_100CC_COMMAND_PARAMETER = "MEASURE FLOW 100CC";
        private const string MEASURE_FLOW_W_600CC_COMMAND_PARAMETER = "MEASURE FLOW 600CC";
        private const string SET_FLOWRATE_BENCHMARKS = "FLOWRATE BENCHMARKS";

        private double _ManifoldVolumeML;

        /// <summary>
        /// Last ballast published for this channel; it keeps the enum default until such an event
        /// arrives. The parameterless BuildParameters reads it when clearing and setting
        /// benchmarks.
        /// </summary>
        private BallastTypes _RequiredBallast;

        /// <summary>
        /// Initialize must run here because it creates the StepStatusController that every
        /// BuildParameters call hands to its parameters.
        /// </summary>
        internal CS1200CalibrationProcess(CoreChannel core, FlowRateBenchmarksViewModel flowRateBenchmarksViewModel) : base(core, E1900Processes.CS1200CalibrationProcess.ToString())
        {
            this.FlowRateBenchmarksViewModel = flowRateBenchmarksViewModel;
            this.Initialize();
        }

        public StepStatusController StepStatusController { get; private set; }

        internal FlowRateBenchmarksViewModel FlowRateBenchmarksViewModel { get; private set; }
        
        /// <summary>
        /// Uses the ballast last announced on the event bus; the measure-flow commands bypass this
        /// and name their ballast directly.
        /// </summary>
        protected override CS1200CalibrationParameters BuildParameters()
        {
            return this.BuildParameters(this._RequiredBallast);
        }

        /// <summary>
        /// Each call starts from a new shallow clone, so each command works on its own top-level
        /// copy of the configuration rather than the live object. The target flow rate is always 2
        /// here.
        /// </summary>
        private CS1200CalibrationParameters BuildParameters(BallastTypes attachedBallast)
        {
            var clone = this.Core.Configuration.ShallowCloneOfUnderLyingModel();
            var totalVolumeMl = this.GetCS1200CalibrationVolumeML(
                clone.GetChannelConfiguration(this.Core.Channel),
                attachedBallast);

            var parameters = new CS1200CalibrationParameters(clone, this.Core.Channel, this.ProcessStatusPublisher, this.FlowRateBenchmarksViewModel)
            {
                StepStatusController = this.StepStatusController,
                TargetFlowRate = 2,
                TotalVolumeML = totalVolumeMl,
                RequiredBallast = attachedBallast,
                TimeOfLastErrorMessage = DateTimeOffset.UtcNow,
                Restrictor = clone.GetChannelConfiguration(Core.Channel).Restrictor,
                IsAdjustmentNeeded = true,
                IsStepStatusAndError = true,
                OrderedFlowRateByStepPosition = new List<KeyValuePair<int, double>>()
            };

            // Computed only after the initializer because it needs TotalVolumeML and
            // TargetFlowRate set there.
            parameters.SampleIntervalSecs = SampleIntervalCalculator.GetSampleIntervalSeconds(
                parameters.TotalVolumeML,
                parameters.TargetFlowRate,
                FLOWRATE_SAMPLE_PRECISION,
                28800,
                1);

            return parameters;
        }

        /// <summary>
        /// Returns false without running anything or calling CleanUp when the argument is null or
        /// its text is blank. Any other text calls CleanUp and returns true, including text that
        /// matches no command and so runs nothing.
        /// </summary>
        protected override bool PerformProcess(object arg)
        {
            if (arg == null)
            {
                return false;
            }

            var command = arg.ToString();

            if (string.IsNullOrWhiteSpace(command))
            {
                return false;
            }

            switch (command.ToUpper())
            {
                case CLEAR_BENCHMARKS:
                    this.PerformBenchmarkClear();
                    break;
                case MEASURE_FLOW_COMMAND_PARAMETER:
                    // Plain MEASURE FLOW passes Unknown rather than the last published ballast, so
                    // its volume uses whatever GetVolumeML gives for Unknown.
                    this.PerformMeasureFlow(BallastTypes.Unknown);
                    break;
                case MEASURE_FLOW_W_100CC_COMMAND_PARAMETER:
                    this.PerformMeasureFlow(BallastTypes.Bottle_100cc);
                    break;
                case MEASURE_FLOW_W_600CC_COMMAND_PARAMETER:
                    this.PerformMeasureFlow(BallastTypes.Bottle_600cc);
                    break;
                case SET_FLOWRATE_BENCHMARKS:
                    this.PerformSetFlowRateBenchmarksCommand();
                    break;
            }

            this.CleanUp();
            return true;
        }

        /// <summary>
        /// Both steps receive the same parameters object, so anything ConfirmBenchmarkClear records
        /// on it is visible to FindCalibratedStepPosition.
        /// </summary>
        private void PerformBenchmarkClear()
        {
            //// Set up.
            var parameters = this.BuildParameters();

            //// Steps.
            this.RunStep(new ConfirmBenchmarkClear(this.Core, parameters));
            this.RunStep(new FindCalibratedStepPosition(this.Core, parameters));
        }

        /// <summary>
        /// The channel configuration comes from the clone, but the restrictor assembly is read from
        /// the live Core.Configuration. GetTotalInstrumentVolume then combines the assembly and
        /// ballast volumes.
        /// </summary>
        private double GetCS1200CalibrationVolumeML(IChannelConfiguration channelConfig, BallastTypes ballast)
        {
            var assemblyVolumeML = channelConfig.AssemblyVolumeML(this.Core.Configuration.RestrictorAssembly);
            var ballastVolumeML = ballast.GetVolumeML();
            var calibratedVolume = FlowProfessorMethods.GetTotalInstrumentVolume(assemblyVolumeML, ballastVolumeML);
            return calibratedVolume;
        }

        private void Initialize()
        {
            // Both subscriptions are skipped when EventAggregator is null, which leaves
            // _RequiredBallast at its default.
            this.StepStatusController = new StepStatusController(this.EventAggregator, this.Core.ChannelId);
            this.SubscribeToManifoldVolumeChanged();
            this.SubscribeToRequiredBallastChanged();
        }

        /// <summary>
        /// These events are shared by all channels, so this callback and the ballast callback below
        /// drop values tagged with another channel's id.
        /// </summary>
        private void OnManifoldVolumeChangedCallBack(ManifoldVolumeChangedEventArgs e)
        {
            if (e.Filter != this.ChannelId)
            {
                return;
            }

            this._ManifoldVolumeML = e.Value;
        }

        private void OnRequiredBallastChangedCallBack(RequiredBallastChangedEventArgs e)
        {
            if (e.Filter != this.ChannelId)
            {
                return;
            }

            this._RequiredBallast = e.Value;
        }

        private void PerformMeasureFlow(BallastTypes attachedBallast)
        {
            //// Sub Process.
            var parameters = this.BuildParameters(attachedBallast);
            // The sub-process gets the parameters' status publisher, so its status reports go out
            // through the same publisher.
            this.RunSubProcess(
                new MeasureFlowSubProcess(this.Core, parameters.ProcessStatusPublisher), parameters);
        }

        private void PerformSetFlowRateBenchmarksCommand()
        {
            //// Set up.
            var parameters = this.BuildParameters();
            // Set before the sub-process starts, so the flag is already true on the parameters it
            // receives.
            parameters.IsFlowRateBenchMark = true;

            //// Sub Process.
            this.RunSubProcess(
                new PerformSetFlowRateBenchMarksSubProcess(this.Core, parameters.ProcessStatusPublisher), parameters);

            //// Steps.
            if (!parameters.AreAllBenchmarksSetAbort && !parameters.IsMotorStalling)
            {
                // Runs only when the sub-process left both AreAllBenchmarksSetAbort and
                // IsMotorStalling false on the shared parameters.
                this.RunStep(new FindCalibratedStepPosition(this.Core, parameters));
            }
        }

        private void SubscribeToManifoldVolumeChanged()
        {
            if (this.EventAggregator != null)
            {
                this.EventAggregator.GetEvent<ManifoldVolumeChangedEvent>().Subscribe(this.OnManifoldVolumeChangedCallBack);
            }
        }

        private void SubscribeToRequiredBallastChanged()
        {
            if (this.EventAggregator != null)
            {
                this.EventAggregator.GetEvent<RequiredBallastChangedEvent>().Subscribe(this.OnRequiredBallastChangedCallBack);
            }
        }
    }
}

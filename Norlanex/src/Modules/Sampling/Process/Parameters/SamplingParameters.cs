/*
 * Carries the state of one sample run: the same instance is passed as the argument to every
 * sampling sub-process and step, which read and write its flags and recorded values in turn. The
 * constructor hands configuration, channel and status publisher to the base class. It keeps the
 * sample item, data log helper, log item and benchmarks view model, and builds a motor stall
 * detector from the configuration's abort-on-stall setting.
 */
using Belrador.Common.Modules.Process;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Utils;
using Norlanex.Models.Core;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.FlowRateBenchmarks.ViewModels;
using Norlanex.Infrastructure.Process.Parameters;
using Norlanex.Modules.Sampling.Models.Diagnostics;
using Norlanex.Modules.Sampling.Models.MotorStall;
using Norlanex.Modules.Sequence.Models;
using Norlanex.Modules.SystemLog.Models;
using Prism.Events;
using System;

namespace Norlanex.Modules.Sampling.Process.Parameters
{
    internal class SamplingParameters : ProcessParametersBase
    {
        internal SamplingParameters(IConfiguration configuration, Channel channel, IProcessStatusPublisher processStatusPublisher, SequenceItem sample, SampleDataLogHelper sampleDataLogHelper, SystemLogItem systemLogItem, FlowRateBenchmarksViewModel flowRateBenchmarksViewModel) : base(configuration, channel, processStatusPublisher)
        {
            Sample = sample;
            SampleDataLogHelper = sampleDataLogHelper;
            SystemLogItem = systemLogItem;
            FlowRateBenchmarksViewModel = flowRateBenchmarksViewModel;
            // Each parameters object gets a new detector, so one sample run starts without stall
            // state from another.
            MotorStallDetector = new MotorStallDetector(configuration.AbortSampleOnMotorStall);
        }

        /// <summary>
        /// Saved together with AbortNotes from the sample's own status and notes when a move or the
        /// start pressure check fails. ProcessSampleSubProcess copies both back onto the sample
        /// when the run ends cancelled without being stopped, or ends neither cancelled, stalled
        /// nor completed.
        /// </summary>
        internal ChannelStatus AbortChannelState { get; set; }

        internal string AbortNotes { get; set; }

        internal double CurrentVolumeFilledML { get; set; }

        internal SampleRunType SampleRunType { get; set; }

        internal double? MinutesSinceLastStart { get; set; }

        internal DateTime? LastStartTime { get; set; }

        internal double PreFlushDurationMins { get; set; }

        internal double PostFlushDurationMins { get; set; }

        internal MotorStallDetector MotorStallDetector { get; }

        internal FlowRateBenchmarksViewModel FlowRateBenchmarksViewModel { get; set; }

        /// <summary>
        /// Read only for eight-position channels at cleanup: when true, the CS1200 is not moved to
        /// positive off.
        /// </summary>
        internal bool IsNextSamplePositionAdjacent { get; set; }

        internal bool IsSampleCompleted { get; set; }

        internal bool IsSampleUnderTarget { get; set; }

        internal bool IsSampleRestart { get; set; }

        internal bool IsSampling { get; set; }

        internal bool CanLogFlowRates { get; set; }

        internal SampleDataLogHelper SampleDataLogHelper { get; }

        internal SamplingAdjustmentData CurrentSamplingAdjustmentData { get; set; }

        internal SamplingDiagnosticData SamplingDiagnosticData { get; set; }

        internal DateTimeOffset? LastTimeAdjusted { get; set; }

        internal SequenceItem Sample { get; }

        internal double SampleIntervalSecs { get; set; }

        internal double SampleTargetEndPsia { get; set; }

        internal SystemLogItem SystemLogItem { get; }

        internal bool WasSampleCancelled { get; set; }
    }
}

/*
 * Input bag for the FlowRateMonitorData constructor, which copies every value here except
 * EventAggregator and stores TargetEndPsia under TargetEndPressurePsia. All properties are
 * settable and stay at 0, null or DateTime.MinValue when left unset.
 */
using System;
using Prism.Events;

namespace Norlanex.Modules.Sampling.Models.FlowMonitor
{
    internal class FlowRateMonitorParameters
    {
        #region Properties

        internal double AtmospherePsia { get; set; }
        internal IEventAggregator EventAggregator { get; set; }
        internal double SampleIntervalSecs { get; set; }
        internal double InitialTargetFlowRate { get; set; }
        internal DateTime SampleStartTime { get; set; }
        internal DateTime SampleEndTime { get; set; }
        internal double SampleDurationMins { get; set; }
        internal string DeviceName { get; set; }
        internal double TargetEndPsia { get; set; }
        internal double TotalVolumeML { get; set; }
        internal double UpdateIntervalMS { get; set; }
        #endregion
    }
}

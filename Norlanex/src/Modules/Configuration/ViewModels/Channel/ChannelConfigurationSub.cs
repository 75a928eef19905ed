/*
 * Presents one channel's configuration as a read-only IChannelConfiguration by forwarding every
 * property to the DataModel kept by the DataModelSubscriber base. The base is given the event
 * aggregator and the channel converted to a byte, which matches its byte type argument, and it is
 * tied to ChannelConfigurationChangedEvent. The value seen through this class is whatever
 * DataModel the base holds at the time.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using Norlanex.Modules.Configuration.Models.Channel;
using System;
using BelradorFP.Enums;
using Belrador.Common.Enums;

namespace Norlanex.Modules.Configuration.ViewModels.Channel
{
    using Channel = Norlanex.Infrastructure.Enums.Channel;

    public sealed class ChannelConfigurationSub : DataModelSubscriber<ChannelConfiguration, ChannelConfigurationChangedEvent, ChannelConfigurationChangedEventArgs, object, byte>, IChannelConfiguration
    {
        /// <summary>
        /// Passes no aggregator or channel to the base, so nothing identifies which channel this
        /// instance stands for.
        /// </summary>
        public ChannelConfigurationSub()
        {

        }

        /// <summary>
        /// Builds the base with no initial configuration. The channel goes in as its byte form, the
        /// same conversion the view models use when filtering events by channel.
        /// </summary>
        internal ChannelConfigurationSub(IEventAggregator eventAggregator, Channel channel) : base(eventAggregator, channel.ToByte(), true)
        {

        }

        /// <summary>
        /// The subscriber keeps a ChannelConfiguration newly built from the supplied one rather
        /// than the supplied object itself, so replacing the caller's reference does not change
        /// what this instance holds.
        /// </summary>
        internal ChannelConfigurationSub(IEventAggregator eventAggregator, Channel channel, IChannelConfiguration channelConfiguration) : base(eventAggregator, channel.ToByte(), new ChannelConfiguration(channelConfiguration), true)
        {
            
        }

        #region PublicMembers

        /// <summary>
        /// Each member in this region is a pass-through getter to DataModel with no conversion,
        /// caching or validation. Callers therefore always see the current DataModel's values,
        /// including any that are invalid or out of range.
        /// </summary>
        public double AutoSampleIntervalDuration => DataModel.AutoSampleIntervalDuration;

        public UnitOfTime AutoSampleIntervalUnitOfTime => DataModel.AutoSampleIntervalUnitOfTime;

        public DateTime AutoSampleStartTime => DataModel.AutoSampleStartTime;

        public double CalibratedFlowRateCCMin => DataModel.CalibratedFlowRateCCMin;

        public Channel Channel => DataModel.Channel;

        public string ChannelName => DataModel.ChannelName;

        public double CustomSampleVolumeML => DataModel.CustomSampleVolumeML;

        public bool EnableContinuousSampling => DataModel.EnableContinuousSampling;

        public int MaxStepPosition => DataModel.MaxStepPosition;

        public double CustomTargetVacuumRemainingInHg => DataModel.CustomTargetVacuumRemainingInHg;

        public int DefaultSampleDurationMins => DataModel.DefaultSampleDurationMins;

        public EndPressureTargets EndPressureTarget => DataModel.EndPressureTarget;

        public double FlowRangeMax => DataModel.FlowRangeMax;

        public double FlowRangeMin => DataModel.FlowRangeMin;

        /// <summary>
        /// The text is taken from DataModel exactly as it is; no formatting of
        /// CalibratedFlowRateCCMin happens here.
        /// </summary>
        public string FormattedCalibratedFlowRate => DataModel.FormattedCalibratedFlowRate;

        public bool IsAutoSampleIntervalEnabled => DataModel.IsAutoSampleIntervalEnabled;

        public bool IsEnabled => DataModel.IsEnabled;

        public bool IsGrabSampleModeEnabled => DataModel.IsGrabSampleModeEnabled;

        public bool IsVerifyPositiveOffEnabled => DataModel.IsVerifyPositiveOffEnabled;

        public double MaxAllowedStartPsia => DataModel.MaxAllowedStartPsia;

        public NumberOfPositions NumberOfPositions => DataModel.NumberOfPositions;

        public double PostFlushDurationMins => DataModel.PostFlushDurationMins;

        public double PreFlushDurationMins => DataModel.PreFlushDurationMins;

        public RestrictorTypes Restrictor => DataModel.Restrictor;

        public VolumeTypes SampleVolume => DataModel.SampleVolume;

        public bool StopSampleAtTargetPressure => DataModel.StopSampleAtTargetPressure;

        public double TargetEndPsia => DataModel.TargetEndPsia;

        public TargetVacuumTypes TargetVacuumValue => DataModel.TargetVacuumValue;

        public bool UsesPositionPressureSensors => DataModel.UsesPositionPressureSensors;

        public bool UsesRotaryValve => DataModel.UsesRotaryValve;

        /// <summary>
        /// The end-pressure bounds and TargetEndPsia are all read from DataModel, so any comparison
        /// between them is left to callers.
        /// </summary>
        public double MaxEndPsia => DataModel.MaxEndPsia;

        public double MinEndPsia => DataModel.MinEndPsia;

        #endregion
    }
}

/*
 * Builds a channel configuration with fixed defaults for the given channel, One if none is passed.
 */
using Belrador.Common.Enums;
using Belrador.MVVM.Attributes;
using Norlanex.Infrastructure.Enums;
using Prism.Mvvm;
using System;
using Belrador.Common.Utils;
using BelradorFP.Enums;

namespace Norlanex.Modules.Configuration.Models.Channel
{
    internal static class ChannelConfigurationFactory
    {
        internal static ChannelConfiguration CreateDefault(Infrastructure.Enums.Channel channel = Infrastructure.Enums.Channel.One)
        {
            return new ChannelConfiguration 
            {
                Channel = channel,
                IsEnabled = true,
                NumberOfPositions = NumberOfPositions.One,
                AutoSampleStartTime = DateTime.Now.AddDays(5),
                IsAutoSampleIntervalEnabled = false,

                CalibratedFlowRateCCMin  = 3.6,
                FlowRangeMin = 0d,
                FlowRangeMax = 15d,

                SampleVolume = Belrador.Common.Enums.VolumeTypes.Custom,
                IsGrabSampleModeEnabled = false,
                CustomSampleVolumeML = 6000d,
                DefaultSampleDurationMins = 1440,

                Restrictor = BelradorFP.Enums.RestrictorTypes.Coarse,

                CustomTargetVacuumRemainingInHg = 4.0d,
                EndPressureTarget = EndPressureTargets.InHgBelowAtm,
                
                IsVerifyPositiveOffEnabled = false,

                MaxStepPosition = 20000,

                MaxAllowedStartPsia = 3d,
                MinEndPsia = 11,
                MaxEndPsia = 13,

                PostFlushDurationMins = 1d,
                PreFlushDurationMins = 1d,

                TargetEndPsia = 12.5,
                TargetVacuumValue = TargetVacuumTypes.InHgBelowAtm,
            };
        }
    }
}

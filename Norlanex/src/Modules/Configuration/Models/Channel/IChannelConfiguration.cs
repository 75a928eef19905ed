/*
 * Describes one channel's read-only settings: auto-sample scheduling, flow calibration and range,
 * flush timing, pressure limits and targets, and which hardware the channel uses. IConfiguration
 * holds one instance per channel, and Channel tells which channel a given instance belongs to.
 */
using Belrador.Common.Enums;
using BelradorFP.Enums;
using System;
using Norlanex.Infrastructure.Enums;

namespace Norlanex.Modules.Configuration.Models.Channel;
public interface IChannelConfiguration
{
    /// <summary>
    /// AutoSampleIntervalDuration counts in the unit given by AutoSampleIntervalUnitOfTime, so a
    /// value of 2 with Hours means two hours.
    /// </summary>
    double AutoSampleIntervalDuration { get; }

    UnitOfTime AutoSampleIntervalUnitOfTime { get; }
    
    DateTime AutoSampleStartTime { get; }

    double CalibratedFlowRateCCMin { get; }

    /// <summary>
    /// Gets the channel which this channel configuration object belongs to.
    /// </summary>
    Norlanex.Infrastructure.Enums.Channel Channel { get; }

    int MaxStepPosition { get; }

    double CustomSampleVolumeML { get; }

    double CustomTargetVacuumRemainingInHg { get; }

    int DefaultSampleDurationMins { get; }

    EndPressureTargets EndPressureTarget { get; }
    
    double FlowRangeMax { get; }
    double FlowRangeMin { get; }

    bool EnableContinuousSampling{ get; }

    string FormattedCalibratedFlowRate { get; }

    bool IsAutoSampleIntervalEnabled { get; }

    bool IsEnabled { get; }

    bool IsGrabSampleModeEnabled { get; }

    bool IsVerifyPositiveOffEnabled { get; }

    double MaxAllowedStartPsia { get; }

    double MaxEndPsia { get; }

    double MinEndPsia { get; }

    /// <summary>
    /// Uses the NumberOfPositions enum, which offers None alongside One, Eight and Sixteen.
    /// </summary>
    NumberOfPositions NumberOfPositions { get; }

    double PostFlushDurationMins { get; }

    double PreFlushDurationMins{ get; }

    RestrictorTypes Restrictor { get; }

    VolumeTypes SampleVolume { get; }

    bool StopSampleAtTargetPressure { get; }

    double TargetEndPsia { get; }

    TargetVacuumTypes TargetVacuumValue { get; }

    bool UsesPositionPressureSensors { get; }

    /// <summary>
    /// IConfiguration also exposes its own UsesRotaryValve, separate from this per-channel value.
    /// </summary>
    bool UsesRotaryValve { get; }
}

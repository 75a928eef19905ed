/*
 * Describes one logged sample record: channel, position, canister, timing, pressures, flow
 * statistics and the last flow adjustment. Every member except CanisterId is nullable, so any of
 * those values may be absent.
 */
using System;
using Norlanex.Infrastructure.Enums;
using BelradorFP.Enums;

namespace Norlanex.Modules.DataLog.Models;
/// <summary>
/// Defines a data log item.
/// </summary>
public interface IDataLogItem
{
    int? AdjustCount { get; }
    
    double? AvgFlowRate { get; }

    Channel? Channel { get; }

    ChannelStatus? ChannelState { get; }

    string CanisterId { get; }
    
    /// <summary>
    /// Duration is a TimeSpan, while SampleDurationMinutes is a plain minute count.
    /// </summary>
    TimeSpan? Duration { get; }

    double? EndPsia { get; }

    DateTime? EndTime { get; }

    /// <summary>
    /// The LastAdjustment members describe one flow adjustment: its time, the gap since the
    /// previous one, direction and steps as text, and current versus target flow.
    /// </summary>
    double? LastAdjustmentCurrentFlowRate { get; }

    string? LastAdjustmentDirection { get; }

    string? LastAdjustmentSteps { get; }
    
    double? LastAdjustmentTargetFlowRate { get; }
    
    DateTimeOffset? LastAdjustmentTime { get; }

    TimeSpan? LastAdjustmentTimeBetweenAdjustments { get; }

    double? MaxFlowRate { get; }

    double? MidPsia { get; }

    double? MinFlowRate { get; }

    ChannelPosition? Position { get; }

    RestrictorTypes? Restrictor { get; }

    double? SampleCalibratedFlowRate { get; }

    double? SampleDurationMinutes { get; }

    double? SampleTargetEndPsia { get; }

    double? SampleVolumeML { get; }    

    double? StartPsia { get; }

    DateTime? StartTime { get; }

}

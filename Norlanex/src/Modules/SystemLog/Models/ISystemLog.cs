using System;

namespace Norlanex.Modules.SystemLog.Models;

/// <summary>
/// Defines a system log object, used to persist system state in the event of a reboot, and stream out over 
/// an active network connection through the zeno logger connector.
/// </summary>
internal interface ISystemLog
{
    ISystemLogItem CH1SystemLog { get; }
    ISystemLogItem CH2SystemLog { get; }
    double IntakePumpAmbientVoltage { get; }
    /// <summary>
    /// Holds both the current reboot time and the one before it, so the gap between reboots can be
    /// worked out.
    /// </summary>
    DateTime LastReBootTime { get; }
    DateTime ReBootTime { get; }
}

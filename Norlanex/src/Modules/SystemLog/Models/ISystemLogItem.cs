using Norlanex.Infrastructure.Enums;
using System;

namespace Norlanex.Modules.SystemLog.Models;
/// <summary>
/// Defines a system log item object, used for logging information
/// about a single channel on a 1900.
/// </summary>
internal interface ISystemLogItem 
{
    Channel Channel { get; }
    DateTime LastSampleStartTime { get; }
    double TotalLitersFlowed { get; }
    /// <summary>
    /// If this is true after a reboot, the channel was sampling when the system went down, and
    /// LastSampleRunType records how that sample was started.
    /// </summary>
    bool WasSampling { get; }   
    SampleRunType LastSampleRunType { get; }
}

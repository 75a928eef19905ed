using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.SystemLog.Models;
using Norlanex.Modules.SystemLog.ViewModels;
using System;

namespace Norlanex.Infrastructure.Extensions
{
    /// <summary>
    /// Lookups and updates for the per-channel system logs and the shared reboot times.
    /// </summary>
    internal static class SystemLogExtensions
    {
        /// <summary>
        /// Returns a SystemLogitem based on the channel
        /// </summary>
        /// <param name="systemLog"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        internal static SystemLogItem GetSystemLogItem(this SystemLogViewModel systemLog, Channel channel)
        {
            switch (channel)
            {
                case Channel.One:
                    return systemLog.CH1SystemLog;
                case Channel.Two:
                    return systemLog.CH2SystemLog;
                default:
                    // Unknown channel values return the channel 1 log, so a bad value is silently
                    // treated as channel 1.
                    return systemLog.CH1SystemLog;
            }
        }

        /// <summary>
        /// Take current reboot time and put it into the Last reboot time, then the passed in time will become the ReBootTime
        /// </summary>
        /// <param name="systemLog"></param>
        /// <param name="rebootTime"></param>
        internal static void SetRebootTime(this SystemLogViewModel systemLog, DateTime rebootTime)
        {
            // Must run before the next line; assigning ReBootTime first would copy the new time
            // into LastReBootTime and lose the previous reboot.
            systemLog.LastReBootTime = systemLog.ReBootTime;
            systemLog.ReBootTime = rebootTime;
        }
    }
}

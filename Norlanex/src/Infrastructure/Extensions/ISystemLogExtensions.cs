/*
 * Reports whether the system has rebooted since the last recorded reboot by comparing the current
 * and last reboot times in the system log.
 */
using Norlanex.Modules.SystemLog.Models;
using System;

namespace Norlanex.Infrastructure.Extensions
{
    internal static class ISystemLogExtensions
    {
        /// <summary>
        /// Determines whether the system restarted.
        /// </summary>
        /// <param name="systemLog">The system log.</param>
        internal static bool HasRestarted(this ISystemLog systemLog)
        {
            // DateTime.MinValue is treated as unset, so if either time is unset the result is
            // false.
            if (systemLog.LastReBootTime == DateTime.MinValue)
            {
                return false;
            }

            if (systemLog.ReBootTime == DateTime.MinValue)
            {
                return false;
            }

            if (systemLog.ReBootTime != systemLog.LastReBootTime)
            {
                return true;
            }

            return false;
        }
    }
}

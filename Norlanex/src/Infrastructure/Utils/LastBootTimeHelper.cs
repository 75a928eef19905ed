/*
 * Reads the last boot time of the machine through a WMI query on the primary operating system.
 */
using System;
using System.Management;

namespace Norlanex.Infrastructure.Utils
{
    /// <summary>
    /// Last Boot Time Helper.  Uses Windows Management Instrumentation to find last boot time
    /// </summary>
    internal static class LastBootTimeHelper
    {
        private static readonly object _Lock = new object();

        internal static DateTime GetLastRebootTime()
        {
            // The lock lets only one query run at a time.
            lock (_Lock)
            {
                // When the query returns no rows, the default DateTime is returned.
                DateTime lastBootTime = default;

                ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"\\.\root\CIMV2", "SELECT LastBootUpTime FROM Win32_OperatingSystem WHERE Primary='true'");

                foreach (ManagementObject mo in searcher.Get())
                {
                    // The DMTF date string from WMI is converted to a DateTime. When several rows
                    // come back, the last one wins.
                    lastBootTime = ManagementDateTimeConverter.ToDateTime(mo.Properties["LastBootUpTime"].Value.ToString());
                }

                return lastBootTime;
            }
        }
    }
}

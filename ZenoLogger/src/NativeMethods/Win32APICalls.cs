/*
 * P/Invoke entry points into kernel32 that set the Windows clock as UTC or as local time. Each
 * returns false on failure; the error code then comes from Marshal.GetLastWin32Error.
 */
using System.Runtime.InteropServices;

namespace ZenoLogger.NativeMethods
{
    public static class Win32APICalls
    {
        [DllImport("kernel32.dll", EntryPoint = "SetSystemTime", SetLastError = true)]
        public static extern bool SetSystemTime(ref SYSTEMTIME theDateTime);

        [DllImport("kernel32.dll", EntryPoint = "SetLocalTime", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetLocalTime(ref SYSTEMTIME theDateTime);

        /// <summary>
        /// Mirrors Win32 SYSTEMTIME: eight 16-bit fields whose order must not change, or the OS
        /// reads wrong values.
        /// </summary>
        public struct SYSTEMTIME
        {
            public short wYear;
            public short wMonth;
            public short wDayOfWeek;
            public short wDay;
            public short wHour;
            public short wMinute;
            public short wSecond;
            public short wMillisecond;
        }
    }
}

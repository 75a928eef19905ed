// Stand-in for the FTDI USB driver lookup behind Belrador.Ftdi (not served by the package registry).
// It lists the FTDI devices present on this machine, which are none, so every lookup finds nothing
// and the station falls back to its override ports.
using System.Collections.Generic;
using System.Linq;

namespace Belrador.Ftdi
{
    /// <summary>
    /// Channel of a multi-port FTDI adapter. None (the default) means a single-port device.
    /// </summary>
    public enum FtdiChannel
    {
        None,
        A,
        B,
        C,
        D
    }

    /// <summary>
    /// Finds the COM number and serial number of an FTDI device by its USB description, for
    /// example "E1900H" with channel A for the quad adapter's first port.
    /// </summary>
    public static class BelradorFtdi
    {
        /// <summary>
        /// Devices present: description (with " A".." D" for a channel of a multi-port adapter),
        /// COM number and serial number. Without the instrument attached the list is empty.
        /// </summary>
        private static readonly List<(string Description, byte Comport, string SerialNumber)> _Devices =
            new List<(string Description, byte Comport, string SerialNumber)>();

        /// <summary>
        /// Returns 0 when no such device is present.
        /// </summary>
        public static byte GetPortFor(string description, FtdiChannel channel = FtdiChannel.None)
        {
            var name = channel == FtdiChannel.None ? description : $"{description} {channel}";
            return _Devices.FirstOrDefault(q => q.Description == name).Comport;
        }

        /// <summary>
        /// Returns an empty string when no such device is present.
        /// </summary>
        public static string GetSerialNumberFor(string description)
        {
            return _Devices.FirstOrDefault(q => q.Description == description || q.Description.StartsWith(description + " ")).SerialNumber ?? string.Empty;
        }
    }
}

/*
 * Fixed record tying a device name and board number to a comport number. The parameterless
 * constructor leaves DeviceName null and both bytes at 0.
 */
using Belrador.SL2.Interfaces;

namespace Belrador.SL2.Models
{
    public class ComportItem : IComportItem
    {
        public ComportItem()
        {
        }

        public ComportItem(string deviceName, byte boardNumber, byte comport)
        {
            DeviceName = deviceName;
            BoardNumber = boardNumber;
            Comport = comport;
        }

        public string DeviceName { get; }
        public byte BoardNumber { get; }
        public byte Comport { get; }
    }
}

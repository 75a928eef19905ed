/*
 * Holds six port numbers as plain settable byte properties; nothing validates them, and each is
 * zero until assigned.
 */
using Norlanex.Infrastructure.Interfaces;

namespace Norlanex.Infrastructure.Models
{
  internal sealed class Comports : IComports
  {
    #region Interface Properties

    public byte FP1Comport { get; set; }

    public byte FP2Comport { get; set; }

    public byte IMS1Comport { get; set; }

    public byte IMS2Comport { get; set; }

    public byte UnicardComport { get; set; }

    public byte ZenoLoggerComport { get; set; }

    #endregion Interface Properties
  }
}

using Belrador.SL2.Interfaces;

namespace Belrador.SL2.Controllers
{
    /// <summary>
    /// What a UnicardController is built from: the board parameters plus its serial port (0 for
    /// no board), test mode and the GC whose type sets the GC-ready contact type.
    /// </summary>
    public interface IUnicardControllerParameters : IUnicardParameters
    {
        byte Comport { get; }
        bool IsTestMode { get; }
        IGCConfiguration GCConfiguration { get; }
    }
}

/*
 * Exposes whether communication is active. IMSController implements this by returning its serial
 * link's flag.
 */
namespace Belrador.IMS.Interfaces
{
    public interface IIMSCommunication
    {
        bool IsCommunicating { get; }
    }
}

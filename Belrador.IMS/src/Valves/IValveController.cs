/*
 * Exposes only whether the controller is communicating, the same member IIMSCommunication
 * declares.
 */
namespace Belrador.IMS.Valves
{
    public interface IValveController
    {
        bool IsCommunicating { get; }
    }
}

/*
 * Read side of a communication state: whether it is communicating now.
 */
namespace Belrador.Common.Communication
{
    public interface ICommunication
    {
        bool IsCommunicating { get; }
    }
}

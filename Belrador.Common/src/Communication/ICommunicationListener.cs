namespace Belrador.Common.Communication
{
    /// <summary>
    /// Something whose communication state can be read and watched.
    /// </summary>
    public interface ICommunicationListener : ICommunication, INotifyCommunicationChanged
    {
    }
}

using System;

namespace Belrador.Common.Communication
{
    /// <summary>
    /// CommunicationChanged carries the new IsCommunicating value and when it changed.
    /// </summary>
    public interface INotifyCommunicationChanged
    {
        event Action<bool, DateTimeOffset> CommunicationChanged;
    }
}

using Belrador.MVVM.Events;
using Prism.Events;

namespace BelradorFP.Events.Communication
{
    public class RX63NCommunicationEvent : PubSubEvent<RX63NCommunicationEventArgs>
    {
        public RX63NCommunicationEvent() { }
    }

    /// <summary>
    /// Whether the board's serial link answers; the filter is the board's device id (the channel, 1 or 2).
    /// </summary>
    public class RX63NCommunicationEventArgs : GenericChangedEventArgs<bool, byte>
    {
        public RX63NCommunicationEventArgs() { }

        public RX63NCommunicationEventArgs(bool value, byte filter) : base(value, filter, null, null)
        {
        }
    }
}

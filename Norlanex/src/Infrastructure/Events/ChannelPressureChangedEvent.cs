using Belrador.MVVM.Events;
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    /// <summary>
    /// Prism event carrying a channel's pressure; the filter is the channel id.
    /// </summary>
    public class ChannelPressureChangedEvent : PubSubEvent<ChannelPressureChangedEventArgs> {
    }

    public class ChannelPressureChangedEventArgs : GenericChangedEventArgs<double, byte> {
        public ChannelPressureChangedEventArgs() {
        }

        public ChannelPressureChangedEventArgs(double value, byte filter, string propertyName = null, object sender = null)
            : base(value, filter, propertyName, sender) {
        }
    }
}

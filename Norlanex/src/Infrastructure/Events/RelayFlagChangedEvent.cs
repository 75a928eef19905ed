using Belrador.MVVM.Events;
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    /// <summary>
    /// Prism event carrying a channel's sample relay flag; the filter is the channel's display name.
    /// </summary>
    public class RelayFlagChangedEvent : PubSubEvent<RelayFlagChangedEventArgs> {
    }

    public class RelayFlagChangedEventArgs : GenericChangedEventArgs<bool, string> {
        public RelayFlagChangedEventArgs() {
        }

        public RelayFlagChangedEventArgs(bool value, string filter, string propertyName = null, object sender = null)
            : base(value, filter, propertyName, sender) {
        }
    }
}

/*
 * Defines a Prism pub/sub event whose args carry an object value and a byte filter. Both are
 * passed to the two-parameter base args class along with property name and sender.
 */
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
public class ChannelConfigurationChangedEvent : PubSubEvent<ChannelConfigurationChangedEventArgs> {
}

public class ChannelConfigurationChangedEventArgs : Belrador.MVVM.Events.GenericChangedEventArgs<object, byte> {
    public ChannelConfigurationChangedEventArgs() {
    }

    public ChannelConfigurationChangedEventArgs(object value, byte filter, string propertyName = null, object sender = null)
        : base(value, filter, propertyName, sender) {
    }
}
}

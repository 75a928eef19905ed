/*
 * Defines a Prism pub/sub event whose args carry an untyped object value with an optional property
 * name and sender, all passed to the base class. These args have no filter.
 */
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    public class ConfigurationChangedEvent : PubSubEvent<ConfigurationChangedEventArgs> {
        public ConfigurationChangedEvent() {
        }
    }

    public class ConfigurationChangedEventArgs : Belrador.MVVM.Events.GenericChangedEventArgs<object> {
        public ConfigurationChangedEventArgs() {
        }

        public ConfigurationChangedEventArgs(object value, string propertyName = null, object sender = null)
            : base(value, propertyName, sender) {
        }
    }
}

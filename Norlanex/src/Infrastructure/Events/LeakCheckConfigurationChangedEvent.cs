using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    /// <summary>
    /// Prism event for leak check configuration changes, with an untyped payload.
    /// </summary>
    public class LeakCheckConfigurationChangedEvent : PubSubEvent<LeakCheckConfigurationChangedEventArgs> {
    }

    public class LeakCheckConfigurationChangedEventArgs : Belrador.MVVM.Events.GenericChangedEventArgs<object> {
        public LeakCheckConfigurationChangedEventArgs() {
        }

        public LeakCheckConfigurationChangedEventArgs(object value, string propertyName = null, object sender = null)
            : base(value, propertyName, sender) {
        }
    }
}

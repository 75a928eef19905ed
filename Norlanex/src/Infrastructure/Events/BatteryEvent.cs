/*
 * Defines a Prism pub/sub event whose args carry an untyped object value with an optional property
 * name and sender, all passed to the base class. These args have no filter.
 */
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    public class BatteryEvent : PubSubEvent<BatteryEventArgs> {
        public BatteryEvent() {
        }
    }

    public class BatteryEventArgs : Belrador.MVVM.Events.GenericChangedEventArgs<object> {
        public BatteryEventArgs() {
        }

        public BatteryEventArgs(object value, string propertyName = null, object sender = null)
            : base(value, propertyName, sender) {
        }
    }
}

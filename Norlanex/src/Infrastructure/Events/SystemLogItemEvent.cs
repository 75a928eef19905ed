using Belrador.MVVM.Events;
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    /// <summary>
    /// Prism event carrying one changed property of a channel's system log item; the sender marks republished values.
    /// </summary>
    public class SystemLogItemEvent : PubSubEvent<SystemLogItemEventArgs> {
    }

    public class SystemLogItemEventArgs : GenericChangedEventArgs<object, string> {
        public SystemLogItemEventArgs() {
        }

        public SystemLogItemEventArgs(object value, string filter, string propertyName = null, object sender = null)
            : base(value, filter, propertyName, sender) {
        }
    }
}

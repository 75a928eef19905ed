using Belrador.MVVM.Events;
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    /// <summary>
    /// Prism event carrying one changed property of a channel's step log item; the filter names the channel.
    /// </summary>
    public class StepLogItemEvent : PubSubEvent<StepLogItemEventArgs> {
    }

    public class StepLogItemEventArgs : GenericChangedEventArgs<object, string> {
        public StepLogItemEventArgs() {
        }

        public StepLogItemEventArgs(object value, string filter, string propertyName = null, object sender = null)
            : base(value, filter, propertyName, sender) {
        }
    }
}

using Belrador.MVVM.Events;
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    /// <summary>
    /// Prism event carrying a calibration's progress; the filter is the channel id.
    /// </summary>
    public class ProgressChangedEvent : PubSubEvent<ProgressChangedEventArgs> {
    }

    public class ProgressChangedEventArgs : GenericChangedEventArgs<int, byte> {
        public ProgressChangedEventArgs() {
        }

        public ProgressChangedEventArgs(int value, byte filter, string propertyName = null, object sender = null)
            : base(value, filter, propertyName, sender) {
        }
    }
}

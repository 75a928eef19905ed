using Belrador.MVVM.Events;
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    /// <summary>
    /// Prism event carrying a channel's manifold volume in mL; the filter is the channel id.
    /// </summary>
    public class ManifoldVolumeChangedEvent : PubSubEvent<ManifoldVolumeChangedEventArgs> {
    }

    public class ManifoldVolumeChangedEventArgs : GenericChangedEventArgs<double, byte> {
        public ManifoldVolumeChangedEventArgs() {
        }

        public ManifoldVolumeChangedEventArgs(double value, byte filter, string propertyName = null, object sender = null)
            : base(value, filter, propertyName, sender) {
        }
    }
}

using Belrador.MVVM.Events;
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    /// <summary>
    /// Prism event carrying the intake pump's no-flow ambient voltage; the sender marks republished values.
    /// </summary>
    public class IntakePumpAmbientVoltageChangedEvent : PubSubEvent<IntakePumpAmbientVoltageChangedEventArgs> {
    }

    public class IntakePumpAmbientVoltageChangedEventArgs : GenericChangedEventArgs<double, string> {
        public IntakePumpAmbientVoltageChangedEventArgs() {
        }

        public IntakePumpAmbientVoltageChangedEventArgs(double value, string filter, string propertyName = null, object sender = null)
            : base(value, filter, propertyName, sender) {
        }
    }
}

/*
 * Defines a Prism pub/sub event whose args carry a double setpoint and a byte filter. Both are
 * passed to the two-parameter base args class with property name and sender.
 */
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
public class FlowRateSetpointChangedEvent : PubSubEvent<FlowRateSetpointChangedEventArgs> {
}

public class FlowRateSetpointChangedEventArgs : Belrador.MVVM.Events.GenericChangedEventArgs<double, byte> {
    public FlowRateSetpointChangedEventArgs() {
    }

    public FlowRateSetpointChangedEventArgs(double value, byte filter, string propertyName = null, object sender = null)
        : base(value, filter, propertyName, sender) {
    }
}
}

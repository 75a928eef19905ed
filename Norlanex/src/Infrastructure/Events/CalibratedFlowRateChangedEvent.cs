/*
 * Defines a Prism pub/sub event whose args carry a double value and a string Filter. The filter is
 * stored on these args, while value, property name and sender go to the base class.
 */
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
public class CalibratedFlowRateChangedEvent : PubSubEvent<CalibratedFlowRateChangedEventArgs> {
}

public class CalibratedFlowRateChangedEventArgs : Belrador.MVVM.Events.GenericChangedEventArgs<double> {
    public CalibratedFlowRateChangedEventArgs() {
    }

    public CalibratedFlowRateChangedEventArgs(double value, string filter, string propertyName = null, object sender = null)
        : base(value, propertyName, sender) {
        this.Filter = filter;
    }

    public string Filter { get; private set; }
}
}

using Belrador.MVVM.Events;
using Prism.Events;

namespace BelradorFP.Events.FlowRate
{
    public class FlowRateDisplayChangedEvent : PubSubEvent<FlowRateDisplayChangedEventArgs>
    {
        public FlowRateDisplayChangedEvent() { }
    }

    /// <summary>
    /// Flow rate to show (cc/min); the filter is the channel id.
    /// </summary>
    public class FlowRateDisplayChangedEventArgs : GenericChangedEventArgs<double, byte>
    {
        public FlowRateDisplayChangedEventArgs() { }

        public FlowRateDisplayChangedEventArgs(double value, byte filter) : base(value, filter, null, null)
        {
        }
    }
}

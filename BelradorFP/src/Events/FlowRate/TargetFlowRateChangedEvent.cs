using Belrador.MVVM.Events;
using Prism.Events;

namespace BelradorFP.Events.FlowRate
{
    public class TargetFlowRateChangedEvent : PubSubEvent<TargetFlowRateChangedEventArgs>
    {
        public TargetFlowRateChangedEvent() { }
    }

    /// <summary>
    /// Target flow rate to show (cc/min); the filter is the channel id.
    /// </summary>
    public class TargetFlowRateChangedEventArgs : GenericChangedEventArgs<double, byte>
    {
        public TargetFlowRateChangedEventArgs() { }

        public TargetFlowRateChangedEventArgs(double value, byte filter) : base(value, filter, null, null)
        {
        }
    }
}

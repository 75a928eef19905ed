/*
 * Defines a publish-subscribe event whose payload carries a double value and a byte filter. An
 * optional property name and sender are passed through to the generic base.
 */
using Belrador.MVVM.Events;
using Prism.Events;

namespace Norlanex.Infrastructure.Models
{
  public class FlowRateVoltageChangedEvent : PubSubEvent<FlowRateVoltageChangedEventArgs>
  {
  }

  public class FlowRateVoltageChangedEventArgs : GenericChangedEventArgs<double, byte>
  {
    public FlowRateVoltageChangedEventArgs()
    {
    }

    public FlowRateVoltageChangedEventArgs(double value, byte filter, string propertyName = null, object sender = null)
      : base(value, filter, propertyName, sender)
    {
    }
  }
}

/*
 * Holds one channel's flow-rate setpoint and publishes FlowRateSetpointChangedEvent, tagged with
 * the channel id, when the value actually changes. Assigning the same value again publishes
 * nothing. With no event aggregator, the value is still stored but not published.
 */
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Interfaces;
using Prism.Events;

namespace Norlanex.Infrastructure.Models
{
  internal sealed class FlowRateSetpointPublisher : EventAggregatorBindableBase, IFlowRateSetpoint
  {
    private readonly byte _ChannelId;
    private double _FlowRateSetpoint;

    internal FlowRateSetpointPublisher(IEventAggregator eventAggregator, byte channelId)
      : base(eventAggregator)
    {
      _ChannelId = channelId;
    }

    public double FlowRateSetpoint
    {
      get
      {
        return _FlowRateSetpoint;
      }
      set
      {
        if (SetProperty(ref _FlowRateSetpoint, value))
        {
          RaiseFlowRateSetpointChanged(value);
        }
      }
    }

    private void RaiseFlowRateSetpointChanged(double value)
    {
      EventAggregator?.GetEvent<FlowRateSetpointChangedEvent>()
        .Publish(new FlowRateSetpointChangedEventArgs(value, _ChannelId));
    }
  }
}

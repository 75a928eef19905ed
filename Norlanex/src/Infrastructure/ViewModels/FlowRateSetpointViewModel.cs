/*
 * Holds the latest flow rate setpoint for one channel, taken from FlowRateSetpointChangedEvent
 * messages whose Filter matches the channel id.
 */
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Interfaces;
using Belrador.MVVM.ViewModels.Base;
using Belrador.MVVM.Models;
using Prism.Events;

namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class FlowRateSetpointViewModel : SubViewModelBase<FlowRateSetpointChangedEvent, FlowRateSetpointChangedEventArgs>, IFlowRateSetpoint
    {
        #region PrivateFields
        private readonly byte _ChannelId;
        private double _FlowRateSetpoint;
        #endregion PrivateFields

        #region Ctors

        internal FlowRateSetpointViewModel(IEventAggregator eventAggregator, byte channelId)
            : base(eventAggregator, false)
        {
            _ChannelId = channelId;            
            // The channel id is assigned before subscribing, so the filter is ready before any
            // event can arrive. The subscription runs on a background thread, so FlowRateSetpoint
            // and its notification change off the UI thread.
            SubscribeToEventAggregator(ThreadOption.BackgroundThread);
        }
        #endregion Ctors

        #region Properties

        public double FlowRateSetpoint
        {
            get { return _FlowRateSetpoint; }
            private set { SetProperty(ref _FlowRateSetpoint, value); }
        }
        #endregion Properties

        #region PrivateMethods

        protected override void OnChangeCallBack(FlowRateSetpointChangedEventArgs e)
        {
            // Setpoints for other channels are ignored.
            if (e.Filter != _ChannelId)
            {
                return;
            }

            FlowRateSetpoint = e.Value;            
        }
        #endregion PrivateMethods
    }
}

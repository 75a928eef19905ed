/*
 * Holds the latest flow rate published for one channel. Each FlowRateDisplayChangedEvent whose
 * filter equals the device id given at construction replaces FlowRate, and events for another
 * channel leave it unchanged.
 */
using Belrador.MVVM.Models.Base;
using BelradorFP.Events.FlowRate;
using Prism.Events;

namespace BelradorFP.Modules.FlowRate.ViewModels
{
    /// <summary>
    /// Flow rate (cc/min) shown for one channel. Events for another channel are ignored.
    /// </summary>
    public sealed class FlowRateViewModel : SubBindableBase<FlowRateDisplayChangedEvent, FlowRateDisplayChangedEventArgs>
    {
        private readonly byte _DeviceId;

        private double _FlowRate;

        public FlowRateViewModel(IEventAggregator eventAggregator, byte deviceId)
            : base(eventAggregator, false)
        {
            _DeviceId = deviceId;
            // Subscribing after _DeviceId is assigned means the filter in OnChangeCallBack
            // compares against the channel given here.
            SubscribeToEventAggregator(ThreadOption.BackgroundThread);
        }

        public double FlowRate
        {
            get { return _FlowRate; }
            private set { SetProperty(ref _FlowRate, value); }
        }

        protected override void OnChangeCallBack(FlowRateDisplayChangedEventArgs e)
        {
            if (e.Filter != _DeviceId)
            {
                return;
            }

            FlowRate = e.Value;
        }
    }
}

/*
 * Holds the latest target flow rate published for one channel. Each TargetFlowRateChangedEvent
 * whose filter equals the device id replaces TargetFlowRate, and events for another channel leave
 * it unchanged.
 */
using Belrador.MVVM.Models.Base;
using BelradorFP.Events.FlowRate;
using Prism.Events;

namespace BelradorFP.Modules.FlowRate.ViewModels
{
    /// <summary>
    /// Target flow rate (cc/min) shown for one channel. Events for another channel are ignored.
    /// </summary>
    public sealed class TargetFlowRateViewModel : SubBindableBase<TargetFlowRateChangedEvent, TargetFlowRateChangedEventArgs>
    {
        private readonly byte _DeviceId;

        private double _TargetFlowRate;

        public TargetFlowRateViewModel(IEventAggregator eventAggregator, byte deviceId)
            : base(eventAggregator, false)
        {
            _DeviceId = deviceId;
            SubscribeToEventAggregator(ThreadOption.BackgroundThread);
        }

        public double TargetFlowRate
        {
            get { return _TargetFlowRate; }
            private set { SetProperty(ref _TargetFlowRate, value); }
        }

        protected override void OnChangeCallBack(TargetFlowRateChangedEventArgs e)
        {
            // The device id is the event filter, so view models for channels 1 and 2 can share one
            // aggregator without overwriting each other's value.
            if (e.Filter != _DeviceId)
            {
                return;
            }

            TargetFlowRate = e.Value;
        }
    }
}

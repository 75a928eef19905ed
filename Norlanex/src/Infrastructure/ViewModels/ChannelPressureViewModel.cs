/*
 * Keeps the latest InHgVacuum and Pressure readings for one channel, taken from
 * ChannelPressureChangedEvent. Events are matched to the channel by their Filter byte and to a
 * property by their PropertyName.
 */
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Interfaces;
using Belrador.MVVM.ViewModels.Base;
using Belrador.MVVM.Models;
using Prism.Events;

namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class ChannelPressureViewModel : SubViewModelBase<ChannelPressureChangedEvent, ChannelPressureChangedEventArgs>, IChannelPressure
    {
        #region PrivateFields
        private readonly byte _ChannelId;

        private double _InHgVacuum;
        private double _Pressure;
        #endregion PrivateFields

        #region Ctors

        internal ChannelPressureViewModel(IEventAggregator eventAggregator, byte channelId)
            : base(eventAggregator, false)
        {
            _ChannelId = channelId;            
            // With a background-thread subscription, the setters, and so PropertyChanged, run off
            // the UI thread.
            SubscribeToEventAggregator(ThreadOption.BackgroundThread);
        }
        #endregion Ctors

        #region Properties
        public double InHgVacuum
        {
            get { return _InHgVacuum; }
            private set { SetProperty(ref _InHgVacuum, value); }
        }

        public double Pressure
        {
            get { return _Pressure; }
            private set { SetProperty(ref _Pressure, value); }
        }
        #endregion Properties

        #region PrivateMethods

        protected override void OnChangeCallBack(ChannelPressureChangedEventArgs e)
        {
            // Events carrying another channel's id are dropped first.
            if (e.Filter != _ChannelId)
            {
                return;
            }

            // PropertyName picks the target, either "InHgVacuum" or "Pressure"; any other name is
            // ignored. Both targets take the same double Value field.
            if(e.PropertyName == "InHgVacuum")
            {
                InHgVacuum = e.Value;
            }
            else if(e.PropertyName == "Pressure")
            {
                Pressure = e.Value;
            }            
        }
        #endregion PrivateMethods
    }
}

/*
 * Tracks whether one FP device is communicating. It keeps only RX63NCommunicationEvent messages
 * whose Filter equals the device id given at construction.
 */
using Prism.Events;
using BelradorFP.Events.Communication;
using Belrador.MVVM.ViewModels.Base;
using Belrador.MVVM.Models;

namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class FPCommunicationViewModel : SubViewModelBase<RX63NCommunicationEvent, RX63NCommunicationEventArgs>
    {
        #region Fields     
        private readonly byte _DeviceId;
        
        private bool _IsCommunicating;
        #endregion

        #region Constructor
        internal FPCommunicationViewModel(IEventAggregator eventAggregator, byte deviceId)
            : base(eventAggregator, false)
        {
            _DeviceId = deviceId;          
            // The subscription runs on a background thread, so IsCommunicating changes, and the
            // notifications a parent relays from them, are raised off the UI thread.
            SubscribeToEventAggregator(ThreadOption.BackgroundThread);
        }
        #endregion

        #region Properties

        public bool IsCommunicating
        {
            get { return _IsCommunicating; }
            private set { SetProperty(ref _IsCommunicating, value); }
        }   
         
        #endregion

        #region Methods     

        protected override void OnChangeCallBack(RX63NCommunicationEventArgs e)
        {
            // Each instance ignores the other device's events, so CommunicationViewModel can
            // create one per device on the same aggregator.
            if (e.Filter != _DeviceId)
            {
                return;
            }

            IsCommunicating = e.Value;
        }      

        #endregion           
    }
}

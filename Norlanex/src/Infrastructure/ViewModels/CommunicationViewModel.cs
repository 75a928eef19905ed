/*
 * Combines communication status from three sources into one answer. The first is a Unicard board's
 * link, from UnicardCommunicationEvent. The second is two FP devices tracked by child
 * FPCommunicationViewModel instances for device ids 1 and 2. The third is the configured number of
 * channels, held by a ConfigurationSub. IsCommunicating is true only when the Unicard link is up
 * and every FP device that the channel count requires is up. Those getters compute on demand, so
 * changes in the children are relayed as PropertyChanged for the derived properties. In test mode
 * every communication query reports true regardless of events.
 */
using System.ComponentModel;
using Belrador;
using Belrador.SLX.Events;
using BelradorFP.Events.Communication;
using Norlanex.Infrastructure.Extensions;
using Belrador.MVVM.Models;
using Prism.Events;
using Norlanex.Infrastructure.Enums;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.ViewModels;

namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class CommunicationViewModel : SubViewModelBase<UnicardCommunicationEvent, UnicardCommunicationEventArgs>
    {        
        #region Fields        
        /// <summary>
        /// Source of NumberOfChannels, which decides whether FP2 must be communicating too.
        /// </summary>
        private readonly ConfigurationSub _Configuration;
        private readonly FPCommunicationViewModel _FP1Communication;
        private readonly FPCommunicationViewModel _FP2Communication;

        /// <summary>
        /// Raw Unicard flag. Read it through IsUnicardCommunicating so that test mode is honoured.
        /// </summary>
        private bool _IsUnicardCommunicating;
        private readonly bool _IsTestMode;
        private bool _Disposed;
        #endregion

        #region Constructor
        internal CommunicationViewModel(IEventAggregator eventAggregator, IConfiguration configuration,bool isTestMode)
            : base(eventAggregator, true)
        {
            _FP1Communication = new FPCommunicationViewModel(eventAggregator, 1);
            _FP2Communication = new FPCommunicationViewModel(eventAggregator, 2);
            _Configuration = new ConfigurationSub(eventAggregator, configuration);
            _IsTestMode = isTestMode;
            // Wiring the child PropertyChanged handlers here is what keeps the computed properties
            // below refreshed in bindings.
            SubscribeToPropertyChanged();
        }
        #endregion

        #region Properties     

        public bool IsCommunicating
        {
            get { return _IsTestMode || GetIsCommunicatingInternal(); }
        }

        public bool IsFP1Communicating
        {
            get { return _IsTestMode || _FP1Communication.IsCommunicating; }
        }

        public bool IsFP2Communicating
        {
            get { return _IsTestMode || _FP2Communication.IsCommunicating; }
        }

        public bool IsUnicardCommunicating
        {
            get { return _IsTestMode || _IsUnicardCommunicating; }
            // The setter still stores the real value in test mode. It raises IsCommunicating only
            // when SetProperty reports a change.
            private set
            {
                if (SetProperty(ref _IsUnicardCommunicating, value))
                {
                    RaisePropertyChanged("IsCommunicating");
                }
            }
        }

        #endregion

        #region Methods    

        public bool GetIsChannelCommunicating(Channel channel)
        {
            if(_IsTestMode)
            {
                return true;
            }

            // Needs both the Unicard link and that channel's FP device. For example, Unicard up
            // with FP2 down gives false for Channel.Two but can still give true for Channel.One.
            var temp = GetIsChannelFPCommunicatingInternal(channel);
            return IsUnicardCommunicating && temp;
        }

        public bool GetIsChannelFPCommunicating(Channel channel)
        {
            return GetIsChannelFPCommunicatingInternal(channel);
        }

        public bool GetIsFPCommunicating()
        {
            return GetIsFPCommunicatingInternal();
        }

        /// <summary>
        /// Unknown Channel values fall back to FP1 here, whereas
        /// GetIsChannelFPCommunicatingInternal returns false for them.
        /// </summary>
        internal FPCommunicationViewModel GetChannelFPCommunication(Channel channel)
        {
            switch (channel)
            {
                case Channel.One: return _FP1Communication;
                case Channel.Two: return _FP2Communication;
                default: return _FP1Communication;
            }
        }

        /// <summary>
        /// Forces bindings to re-read IsCommunicating without any change of state.
        /// </summary>
        internal void Refresh()
        {
            RaisePropertyChanged("IsCommunicating");
        }

        protected override void OnChangeCallBack(UnicardCommunicationEventArgs e)
        {
            // Only board number 20 is considered; events for other boards leave the status
            // untouched.
            if (e.BoardNumber != 20)
            {
                return;
            }

            IsUnicardCommunicating = e.Value;
        }

        private void _Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NumberOfChannels")
            {
                RaisePropertyChanged("IsCommunicating");
            }
        }

        private void _FP1Communication_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("IsFP1Communicating");
            RaisePropertyChanged("IsCommunicating");
        }

        private void _FP2Communication_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("IsFP2Communicating");
            RaisePropertyChanged("IsCommunicating");
        }

        private bool GetIsChannelFPCommunicatingInternal(Channel channel)
        {
            if(_IsTestMode)
            {
                return true;
            }

            switch (channel)
            {
                case Channel.One: return IsFP1Communicating;
                case Channel.Two: return IsFP2Communicating;
                default: return false;
            }
        }

        private bool GetIsCommunicatingInternal()
        {
            var temp = GetIsFPCommunicatingInternal();
            return IsUnicardCommunicating && temp;
        }

        private bool GetIsFPCommunicatingInternal()
        {
            if(_IsTestMode)
            {
                return true;
            }

            // Worked case: with NumberOfChannels.Two, FP1 up and FP2 down, the result is false.
            // With NumberOfChannels.One the same states give true. Any other channel-count value
            // gives false.
            switch (_Configuration.NumberOfChannels)
            {                
                case NumberOfChannels.One: return IsFP1Communicating;
                case NumberOfChannels.Two: return IsFP1Communicating && IsFP2Communicating;
                default: return false;
            }
        }

        private void SubscribeToPropertyChanged()
        {
            _FP1Communication.PropertyChanged += _FP1Communication_PropertyChanged;
            _FP2Communication.PropertyChanged += _FP2Communication_PropertyChanged;
            _Configuration.PropertyChanged += _Configuration_PropertyChanged;
        }

        /// <summary>
        /// Disposes the two FP children and the configuration once, guarded by _Disposed. The base
        /// Dispose runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    if(_FP1Communication != null)
                    {
                        _FP1Communication.Dispose();
                    }
                    if(_FP2Communication != null)
                    {
                        _FP2Communication.Dispose();
                    }
                    if(_Configuration != null)
                    {
                        _Configuration.Dispose();
                    }
                }

                _Disposed = true;
            }

            base.Dispose(disposing);
        }       

        #endregion           
    }
}

/*
 * Tracks whether one channel is busy by listening to IsBusyChangedEvent. It keeps only events
 * whose process group equals the channel's display name.
 */
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Belrador.MVVM.Models;

namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class CHIsBusyViewModel : SubViewModelBase<IsBusyChangedEvent, IsBusyChangedEventArgs>
    {
        #region PrivateFields
        private readonly string _Filter;        
        private bool _IsBusy;
        #endregion PrivateFields

        #region Ctors

        internal CHIsBusyViewModel(IEventAggregator eventAggregator, Channel channel)
            : base(eventAggregator, false)
        {
            // The filter is fixed at construction, so events for the other channel never touch
            // IsBusy.
            _Filter = channel.GetDisplayName();
            // Subscribes on a background thread, so IsBusy and its change notification are raised
            // off the UI thread.
            SubscribeToEventAggregator(ThreadOption.BackgroundThread);
        }
        #endregion Ctors

        #region Properties
        public bool IsBusy
        {
            get { return _IsBusy; }
            private set { SetProperty(ref _IsBusy, value); }
        }
        #endregion Properties

        #region PrivateMethods

        protected override void OnChangeCallBack(IsBusyChangedEventArgs e)
        {
            // Null or empty groups are skipped before the comparison.
            if (string.IsNullOrEmpty(e.ProcessGroup))
            {
                return;
            }

            if (e.ProcessGroup != _Filter)
            {
                return;
            }

            IsBusy = e.Value;
        }

        #endregion PrivateMethods
    }
}

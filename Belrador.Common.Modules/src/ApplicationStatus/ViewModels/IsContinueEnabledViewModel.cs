/*
 * Exposes whether continuing is enabled for the filtered process: IsContinueEnabled starts false,
 * and OnChangeCallBack copies a matching event's Value into it.
 */
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.ViewModels.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels
{
    public class IsContinueEnabledViewModel : ProcessFilteredViewModelBase<IsContinueEnabledEvent, IsContinueEnabledEventArgs>
    {
        #region Public Constructors

        public IsContinueEnabledViewModel() : base(null)
        {
        }

        public IsContinueEnabledViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        public IsContinueEnabledViewModel(IEventAggregator eventAggregator, string processName, bool useProcessName,
                                          string processGroup = null, bool useProcessGroup = false) : base(eventAggregator,
                                                                                                           processName,
                                                                                                           useProcessName,
                                                                                                           processGroup,
                                                                                                           useProcessGroup)
        {
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// This is an auto-property rather than a SetProperty-backed one, so the only change
        /// notification is the explicit RaisePropertyChanged in OnChangeCallBack.
        /// </summary>
        public bool IsContinueEnabled { get; private set; }

        #endregion Public Properties

        #region Protected Methods

        protected override void OnChangeCallBack(IsContinueEnabledEventArgs e)
        {
            if (GetDoesFilterMatch(e.Filter, e.ProcessGroup))
            {
                IsContinueEnabled = e.Value;
                // Raised for every event that passes the filter, even when the value is unchanged;
                // two successive true events each notify bindings.
                RaisePropertyChanged(nameof(IsContinueEnabled));
            }
        }

        #endregion Protected Methods
    }
}

/*
 * Tracks one busy flag. IsBusy starts false, and OnChangeCallBack sets it to the event's Value
 * whenever GetDoesFilterMatch accepts the event's Filter and ProcessGroup.
 * AggregatedIsBusyViewModel creates one instance per process name with useProcessName true and
 * reports busy when any of them is; ApplicationStatusViewModelBase holds a single instance.
 */
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.ViewModels.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels
{
    public class IsBusyViewModel : ProcessFilteredViewModelBase<IsBusyChangedEvent, IsBusyChangedEventArgs>
    {
        #region Private Fields

        private bool _IsBusy;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Design-time constructor: with a null aggregator the flag stays false.
        /// </summary>
        public IsBusyViewModel() : base(null)
        {

        }

        /// <summary>
        /// IsBusy ViewModel
        /// </summary>
        /// <param name="eventAggregator"></param>
        public IsBusyViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        /// <summary>
        /// IsBusy ViewModel using a filtered event.
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="processName">Filters on Process Name</param>
        /// <param name="useProcessName">If TRUE, filters using Process Name.</param>
        /// <param name="processGroup">Filters on Process Group</param>
        /// <param name="useProcessGroup">If TRUE, filters using Process Group.</param>
        public IsBusyViewModel(IEventAggregator eventAggregator, string processName, bool useProcessName,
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
        /// Is the Application Busy.
        /// </summary>
        public bool IsBusy
        {
            get { return _IsBusy; }

            private set
            {
                // SetProperty lets AggregatedIsBusyViewModel and ApplicationStatusViewModelBase
                // observe the change.
                SetProperty(ref _IsBusy, value);
            }
        }

        #endregion Public Properties

        #region Protected Methods

        protected override void OnChangeCallBack(IsBusyChangedEventArgs e)
        {
            // Non-matching events leave the flag unchanged, so true from a matching event holds
            // until a later matching event brings false.
            if (GetDoesFilterMatch(e.Filter, e.ProcessGroup))
            {
                IsBusy = e.Value;
            }
        }

        #endregion Protected Methods
    }
}

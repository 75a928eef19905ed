using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.ViewModels.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels
{
    /// <summary>
    /// Holds the current status text for the matching process.
    /// </summary>
    public class StatusViewModel : ProcessFilteredViewModelBase<StatusChangedEvent, StatusChangedEventArgs>
    {
        #region Private Fields

        private string _Status;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// default constructor (DesignTime support)
        /// </summary>
        public StatusViewModel() : base(null)
        {
            // Fixed text shown only at design time; other constructors leave the value null until
            // the first matching message.
            Status = "Design Time";
        }

        /// <summary>
        /// Status ViewModel
        /// </summary>
        /// <param name="eventAggregator"></param>
        public StatusViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        /// <summary>
        /// Status ViewModel using a filtered event.
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="processName">Filters on Process Name</param>
        /// <param name="useProcessName">If TRUE, filters using Process Name.</param>
        /// <param name="processGroup">Filters on Process Group</param>
        /// <param name="useProcessGroup">If TRUE, filters using Process Group.</param>
        public StatusViewModel(IEventAggregator eventAggregator, string processName, bool useProcessName,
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
        /// Current Status
        /// </summary>
        public string Status
        {
            get { return _Status; }

            private set
            {
                SetProperty(ref _Status, value);
            }
        }

        #endregion Public Properties

        #region Protected Methods

        protected override void OnChangeCallBack(StatusChangedEventArgs e)
        {
            // Only messages that pass the filter update the text.
            if (GetDoesFilterMatch(e.Filter, e.ProcessGroup))
            {
                Status = e.Value;
            }
        }

        #endregion Protected Methods
    }
}

using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.ViewModels.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels
{
    /// <summary>
    /// Holds the latest error text for the matching process, along with whether it should be
    /// visible.
    /// </summary>
    public class ErrorViewModel : ProcessFilteredViewModelBase<ErrorChangedEvent, ErrorChangedEventArgs>
    {
        #region Private Fields

        private string _Error;

        #endregion Private Fields

        #region Public Constructors

        public ErrorViewModel() : base(null)
        {

        }

        /// <summary>
        /// error ViewModel
        /// </summary>
        /// <param name="eventAggregator"></param>
        public ErrorViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        /// <summary>
        /// error ViewModel using a filtered event.
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="processName">Filters on Process Name</param>
        /// <param name="useProcessName">If TRUE, filters using Process Name.</param>
        /// <param name="processGroup">Filters on Process Group</param>
        /// <param name="useProcessGroup">If TRUE, filters using Process Group.</param>
        public ErrorViewModel(IEventAggregator eventAggregator, string processName, bool useProcessName,
                              string processGroup = null, bool useProcessGroup = false) : base(eventAggregator,
                                                                                               processName,
                                                                                               useProcessName,
                                                                                               processGroup,
                                                                                               useProcessGroup)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Clears current error message.
        /// </summary>
        public void Clear()
        {
            Error = string.Empty;
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// A matching message with null or blank text hides the error, the same as calling Clear.
        /// </summary>
        protected override void OnChangeCallBack(ErrorChangedEventArgs e)
        {
            if (GetDoesFilterMatch(e.Filter, e.ProcessGroup))
            {
                Error = e.Value;
            }
        }

        #endregion Protected Methods

        /// <summary>
        /// The current Error (if any)
        /// </summary>
        public string Error
        {
            get { return _Error; }

            private set
            {
                // IsErrorVisible depends on Error, so it is raised only when the text actually
                // changes.
                if (SetProperty(ref _Error, value))
                {
                    RaisePropertyChanged(nameof(IsErrorVisible));
                }
            }
        }

        /// <summary>
        /// Ensured view dos not receive empty string for Error paramater.
        /// </summary>
        public bool IsErrorVisible => !string.IsNullOrWhiteSpace(Error);
    }
}

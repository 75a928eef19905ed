/*
 * Holds the latest status text for processes selected through ProcessStateViewModelBase. The full
 * constructor hands filterOn, filterBehavior and the name and group lists to that base.
 * OnChangeCallBack copies a StatusChangedEventArgs Value into Status only when CanAcceptIncoming
 * accepts its Filter and ProcessGroup.
 */
using System.Collections.Generic;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels.New
{
    public class ProcessStatusViewModel : ProcessStateViewModelBase<StatusChangedEvent, StatusChangedEventArgs>
    {
        #region Private Fields

        private string _Status;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// default constructor (DesignTime support)
        /// </summary>
        public ProcessStatusViewModel() : base(null)
        {
            // Design-time placeholder; the aggregator constructors leave Status null until an
            // accepted event arrives.
            Status = "Design Time";
        }

        /// <summary>
        /// Status ViewModel
        /// </summary>
        /// <param name="eventAggregator"></param>
        public ProcessStatusViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }


        public ProcessStatusViewModel(IEventAggregator eventAggregator, ProcessFilterOn filterOn, ProcessFilterBehavior filterBehavior, IEnumerable<string> processNames, IEnumerable<string> processGroups) : base(eventAggregator, filterOn, filterBehavior, processNames, processGroups)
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
            // Rejected events keep the previous text, and accepted ones are reported through
            // SetProperty.
            if (CanAcceptIncoming(e.Filter, e.ProcessGroup))
            {
                Status = e.Value;
            }
        }

        #endregion Protected Methods
    }
}

/*
 * Records when a filtered process started. ProcessStartTime is nullable and stays null after the
 * aggregator constructors until a matching ProcessStartTimeChangedEventArgs arrives. It is then
 * set from the event's Value through SetProperty, so bindings refresh.
 */
using System;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.ViewModels.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels
{
    public class ProcessStartTimeViewModel : ProcessFilteredViewModelBase<ProcessStartTimeChangedEvent, ProcessStartTimeChangedEventArgs>
    {
        #region Private Fields

        /// <summary>
        /// Null means no start time has been received yet, which a bound view can tell apart from
        /// any real time.
        /// </summary>
        private DateTime? _ProcessStartTime;

        #endregion Private Fields

        #region Public Constructors

        public ProcessStartTimeViewModel() : base(null)
        {
            // Design-time only: shows the local time of construction instead of null.
            ProcessStartTime = DateTime.Now;
        }

        /// <summary>
        /// StartTime ViewModel
        /// </summary>
        /// <param name="eventAggregator"></param>
        public ProcessStartTimeViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        /// <summary>
        /// StartTime ViewModel using a filtered event.
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="processName">Filters on Process Name</param>
        /// <param name="useProcessName">If TRUE, filters using Process Name.</param>
        /// <param name="processGroup">Filters on Process Group</param>
        /// <param name="useProcessGroup">If TRUE, filters using Process Group.</param>
        public ProcessStartTimeViewModel(IEventAggregator eventAggregator, string processName, bool useProcessName,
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
        /// The Process's start time.
        /// </summary>
        public DateTime? ProcessStartTime
        {
            get { return _ProcessStartTime; }

            private set
            {
                SetProperty(ref _ProcessStartTime, value);
            }
        }

        #endregion Public Properties

        #region Protected Methods

        protected override void OnChangeCallBack(ProcessStartTimeChangedEventArgs e)
        {
            // Only events that GetDoesFilterMatch accepts for their Filter and ProcessGroup are
            // applied; others leave the stored time unchanged, including a null one.
            if (GetDoesFilterMatch(e.Filter, e.ProcessGroup))
            {
                // An accepted value replaces the stored one outright, so a later matching event
                // with a different time overwrites an earlier start time.
                ProcessStartTime = e.Value;
            }
        }

        #endregion Protected Methods
    }
}

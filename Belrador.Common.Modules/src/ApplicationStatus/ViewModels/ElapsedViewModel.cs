/*
 * Keeps the last elapsed time reported for a process. The constructors pass the aggregator and an
 * optional process name and group filter to ProcessFilteredViewModelBase. OnChangeCallBack copies
 * the event's Value into Elapsed only when GetDoesFilterMatch accepts the event's Filter and
 * ProcessGroup. ApplicationStatusViewModelBase reads Elapsed and relays its PropertyChanged.
 */
using System;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.ViewModels.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels
{
    public class ElapsedViewModel : ProcessFilteredViewModelBase<ElapsedChangedEvent, ElapsedChangedEventArgs>
    {
        #region Private Fields

        /// <summary>
        /// Starts as TimeSpan.Zero and changes only through the Elapsed setter.
        /// </summary>
        private TimeSpan _Elasped;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Passes a null aggregator to the base; ApplicationStatusViewModelBase's design-time
        /// constructor uses this, and Elapsed then stays zero.
        /// </summary>
        public ElapsedViewModel() : base(null)
        {

        }

        /// <summary>
        /// ElapsedViewModel
        /// </summary>
        /// <param name="eventAggregator"></param>
        public ElapsedViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        /// <summary>
        /// ElapsedViewModel using a filtered event.
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="processName">Filters on Process Name</param>
        /// <param name="useProcessName">If TRUE, filters using Process Name.</param>
        /// <param name="processGroup">Filters on Process Group</param>
        /// <param name="useProcessGroup">If TRUE, filters using Process Group.</param>
        public ElapsedViewModel(IEventAggregator eventAggregator, string processName, bool useProcessName,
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
        /// Elapsed Time.
        /// </summary>
        public TimeSpan Elapsed
        {
            get { return _Elasped; }

            private set
            {
                // Routing through SetProperty rather than writing the field lets PropertyChanged
                // report the new value to the parent view model.
                SetProperty(ref _Elasped, value);
            }
        }

        #endregion Public Properties

        #region Protected Methods

        protected override void OnChangeCallBack(ElapsedChangedEventArgs e)
        {
            // Events that fail the filter are ignored, so Elapsed keeps its previous value instead
            // of being reset to zero.
            if (GetDoesFilterMatch(e.Filter, e.ProcessGroup))
            {
                Elapsed = e.Value;
            }
        }

        #endregion Protected Methods
    }
}

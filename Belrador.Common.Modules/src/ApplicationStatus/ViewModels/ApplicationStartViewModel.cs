/*
 * Holds the application's start time for binding. The event-aggregator constructor hands the
 * aggregator to the base class, and each ApplicationStartChangedEventArgs passed to
 * OnChangeCallBack overwrites StartTime with its Value.
 */
using System;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels
{
    /// <summary>
    /// ApplicationStart ViewModel
    /// </summary>
    public class ApplicationStartViewModel : SubViewModelBase<ApplicationStartChangedEvent, ApplicationStartChangedEventArgs>
    {
        #region Private Fields

        private DateTime _StartTime;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// default constructor (DesignTime support)
        /// </summary>
        public ApplicationStartViewModel() : base(null, true)
        {
            StartTime = DateTime.Now;
        }

        /// <summary>
        /// StartTime ViewModel (see base class for details)
        /// </summary>
        /// <param name="eventAggregator"></param>
        public ApplicationStartViewModel(IEventAggregator eventAggregator) : base(eventAggregator, true)
        {
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// The Application's start time.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                // While IsDesignTime is true this returns default(DateTime), 01/01/0001 00:00:00,
                // whatever _StartTime holds, including the DateTime.Now written by the
                // parameterless constructor.
                return IsDesignTime ? default(DateTime) : _StartTime;
            }

            private set
            {
                SetProperty(ref _StartTime, value);
            }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// No process filter is applied here, so every callback replaces the stored time, and
        /// listeners such as ApplicationStatusViewModelBase relay the change.
        /// </summary>
        protected override void OnChangeCallBack(ApplicationStartChangedEventArgs e)
        {
            StartTime = e.Value;
        }

        #endregion Protected Methods
    }
}

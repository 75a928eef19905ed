/*
 * Holds the application's up time as display text. The design-time constructor shows zero, and
 * each ApplicationUpTimeChangedEventArgs passed to OnChangeCallBack replaces UpTime with its Value
 * in days.hours:minutes:seconds form.
 */
using System;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels
{
    /// <summary>
    /// ApplicationUpTime ViewModel
    /// </summary>
    public class ApplicationUpTimeViewModel : SubViewModelBase<ApplicationUpTimeChangedEvent, ApplicationUpTimeChangedEventArgs>
    {
        #region Private Fields

        private string _UpTime;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// default constructor (DesignTime support)
        /// </summary>
        public ApplicationUpTimeViewModel() : base(null, true)
        {
            var zeroTime = TimeSpan.Zero;
            // TimeSpan.Zero formats to "00.00:00:00", because dd pads days to at least two digits.
            UpTime = zeroTime.ToString(@"dd\.hh\:mm\:ss");
        }

        /// <summary>
        /// UpTime ViewModel (see base class for details)
        /// </summary>
        /// <param name="eventAggregator"></param>
        public ApplicationUpTimeViewModel(IEventAggregator eventAggregator) : base(eventAggregator, true)
        {
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// The Application's UpTime (computed from StartTime)
        /// </summary>
        public string UpTime
        {
            get { return _UpTime; }

            private set
            {
                SetProperty(ref _UpTime, value);
            }
        }

        #endregion Public Properties

        #region Protected Methods

        protected override void OnChangeCallBack(ApplicationUpTimeChangedEventArgs e)
        {
            // Uses the same pattern as the design-time zero. For example, 1 day 2 h 3 min 4 s
            // gives "01.02:03:04", and 123 days print as "123." followed by the time, since dd
            // sets a minimum number of digits, not a maximum.
            UpTime = e.Value.ToString(@"dd\.hh\:mm\:ss");
        }

        #endregion Protected Methods
    }
}

namespace Belrador.IMS.ViewModels
{
    using Belrador.IMS.Events;
    using Belrador.IMS.Interfaces;
    using Belrador.MVVM.ViewModels.Base;
    using Prism.Events;

    /// <summary>
    /// <para>
    /// The <see cref="IMSCommunicationViewModel" /> class is an implementation of <see cref="SubViewModelBase{T, U}" />.
    /// It handles the visibility of the communication window in the footer.
    /// </para>
    /// </summary>
    public sealed class IMSCommunicationViewModel : SubViewModelBase<IMSCommunicationEvent, IMSCommunicationEventArgs>, IIMSCommunication
    {
        #region Fields

        /// <summary>
        /// Subscription filter fixed at construction; only events whose Filter equals this string
        /// update the flag.
        /// </summary>
        private string _Filter;
        private bool _IsCommunicating;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IMSCommunicationViewModel" /> class.
        /// </summary>
        /// <param name="eventAggregator">The instance of the <see cref="IEventAggregator" /> class for the event subscription.</param>
        /// <param name="filter">The string filter for the event subscription.</param>
        public IMSCommunicationViewModel(IEventAggregator eventAggregator, string filter) : base(eventAggregator, true)
        {
            _Filter = filter;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// <para>
        /// Gets or sets the <see langword="bool" /> value of the flag signalling if
        /// <b>IMS</b> is communicating.
        /// </para>
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the communication is in transit; otherwise, <see langword="false" />.
        /// </value>
        public bool IsCommunicating
        {
            get => _IsCommunicating;
            private set => SetProperty(ref _IsCommunicating, value);
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// <para>
        /// Called when the <see cref="IMSCommunicationEvent" /> is fired.
        /// If the filter matches the event, the <see cref="IsCommunicating" /> value will be updated to the event's value.
        /// </para>
        /// </summary>
        /// <param name="e">The <see cref="IMSCommunicationEventArgs" /> instance containing the event data.</param>
        protected override void OnChangeCallBack(IMSCommunicationEventArgs e)
        {
            // A null or empty event filter never matches, even when this instance was built with a
            // null or empty filter, so such events are always ignored. Comparison is ordinal and
            // case-sensitive.
            if (string.IsNullOrEmpty(e.Filter) || !e.Filter.Equals(_Filter))
            {
                return;
            }
            else
            {
                // SetProperty raises change notification only when the value differs, so repeated
                // events with the same value do not refresh the footer binding.
                IsCommunicating = e.Value;
            }
        }

        #endregion Methods
    }
}

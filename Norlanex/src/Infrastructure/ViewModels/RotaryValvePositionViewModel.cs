/*
 * Tracks the position text of one rotary valve. The base class subscribes to
 * RotaryValvePositionChangedEvent automatically, and the callback keeps only events whose filter
 * equals this instance's filter.
 */
using Belrador.IMS.Events;
using Belrador.IMS.RotaryValvePositions;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;

namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class RotaryValvePositionViewModel : SubViewModelBase<RotaryValvePositionChangedEvent, RotaryValvePositionChangedEventArgs>
    {
        #region Fields

        private readonly string _Filter;
        /// <summary>
        /// The position reads "None" until the first matching event arrives.
        /// </summary>
        private string _Position = "None";

        #endregion Fields

        #region Constructors

        // For Testing only
        public RotaryValvePositionViewModel() : base(null, isAutoSubscribe: false) => Position = "99";

        /// <summary>
        /// The filter must equal the value the publisher puts in the event. CanisterStatusHelper
        /// passes the channel id as a string, while RotaryValveVoltageAndPositionViewModel passes
        /// the channel display name.
        /// </summary>
        public RotaryValvePositionViewModel(IEventAggregator eventAggregator, string filter) : base(eventAggregator, isAutoSubscribe: true) => _Filter = filter;

        #endregion Constructors

        public string Position { get => _Position; private set => SetProperty(ref _Position, value); }

        protected override void OnChangeCallBack(RotaryValvePositionChangedEventArgs e)
        {
            // Events with a null or empty filter are ignored, as are events for another valve.
            if (string.IsNullOrEmpty(e.Filter) || e.Filter != _Filter) return;

            // The event value must implement IRotaryValvePositionData, or the cast throws
            // InvalidCastException.
            Position = ((IRotaryValvePositionData)e.Value).PositionAsString;
        }
    }
}

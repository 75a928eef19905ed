/*
 * Declares a Prism pub/sub event whose payload pairs a bool moving flag with a byte filter, so
 * subscribers can tell which publisher changed state.
 */
using Belrador.MVVM.Events;
using Prism.Events;

namespace Dalvenix.Events
{
    public class RotaryValveIsMovingEvent : PubSubEvent<RotaryValveIsMovingEventArgs>
    {
        #region Constructors

        public RotaryValveIsMovingEvent() { }

        #endregion Constructors
    }

    public class RotaryValveIsMovingEventArgs : GenericChangedEventArgs<bool, byte>
    {
        #region Constructors

        public RotaryValveIsMovingEventArgs() { }

        /// <summary>
        /// Passes value, filter, optional name and sender unchanged to the base.
        /// </summary>
        public RotaryValveIsMovingEventArgs(bool value, byte filter, string propertyName = null, object sender = null) : base(value, filter, propertyName, sender)
        {
        }

        #endregion Constructors
    }
}

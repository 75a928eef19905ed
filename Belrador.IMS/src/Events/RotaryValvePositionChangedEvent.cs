/*
 * Defines a Prism pub/sub event that carries a new IRotaryValvePosition together with a Filter
 * string, so subscribers can pick out the changes meant for them by comparing Filter.
 */
using Belrador.IMS.RotaryValvePositions;
using Belrador.MVVM.Events;
using Prism.Events;

namespace Belrador.IMS.Events
{
    public class RotaryValvePositionChangedEvent : PubSubEvent<RotaryValvePositionChangedEventArgs>
    {
    }

    public class RotaryValvePositionChangedEventArgs : GenericChangedEventArgs<IRotaryValvePosition>
    {
        public RotaryValvePositionChangedEventArgs()
        {
        }

        /// <summary>
        /// propertyName has no CallerMemberName here, so it stays null unless passed explicitly.
        /// </summary>
        public RotaryValvePositionChangedEventArgs(IRotaryValvePosition value, string filter, string propertyName = null,
            object sender = null)
            : base(value, propertyName, sender)
        {
            Filter = filter;
        }

        /// <summary>
        /// Null when built with the parameterless constructor.
        /// </summary>
        public string Filter { get; private set; }
    }
}

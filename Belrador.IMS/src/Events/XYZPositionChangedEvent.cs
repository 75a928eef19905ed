/*
 * Declares Prism pub/sub events for X, Y and Z position changes, which share an integer payload,
 * and a common-valve position event whose payload pairs a CommonValvePosition with a Filter
 * string. Only the integer args fill propertyName automatically from the caller's member name.
 */
using System.Runtime.CompilerServices;
using Belrador.MVVM.Events;
using Prism.Events;

namespace Belrador.IMS.Events
{
    public class XPositionChangedEvent : PubSubEvent<PositionChangedEventArgs>
    {
    }

    public class YPositionChangedEvent : PubSubEvent<PositionChangedEventArgs>
    {
    }

    public class ZPositionChangedEvent : PubSubEvent<PositionChangedEventArgs>
    {
    }

    public class CommonValvePositionChangedEvent : PubSubEvent<CommonValvePositionChangedEventArgs>
    {
    }

    public class CommonValvePositionChangedEventArgs : GenericChangedEventArgs<Enums.CommonValvePosition>
    {
        public CommonValvePositionChangedEventArgs()
        {
        }

        /// <summary>
        /// Filter is required here, while propertyName defaults to null rather than the caller's
        /// name.
        /// </summary>
        public CommonValvePositionChangedEventArgs(
            Enums.CommonValvePosition value,
            string filter,
            string propertyName = null,
            object sender = null)
            : base(value, propertyName, sender)
        {
            Filter = filter;
        }

        public string Filter { get; private set; }
    }

    public class PositionChangedEventArgs : GenericChangedEventArgs<int>
    {
        public PositionChangedEventArgs()
        {
        }

        /// <summary>
        /// A publisher calling this from a property setter without naming it passes that property's
        /// name.
        /// </summary>
        public PositionChangedEventArgs(int value, [CallerMemberName] string propertyName = null, object sender = null)
            : base(value, propertyName, sender)
        {
        }
    }
}

/*
 * Declares three Prism pub/sub events reporting whether the X, Y or Z axis is moving, all sharing
 * one boolean payload. If propertyName is omitted, the compiler passes the publishing member's
 * name through CallerMemberName.
 */
using System.Runtime.CompilerServices;
using Belrador.MVVM.Events;
using Prism.Events;

namespace Belrador.IMS.Events
{
    public class IsXMovingEvent : PubSubEvent<IsMovingEventArgs>
    {
    }

    public class IsYMovingEvent : PubSubEvent<IsMovingEventArgs>
    {
    }

    public class IsZMovingEvent : PubSubEvent<IsMovingEventArgs>
    {
    }

    public class IsMovingEventArgs : GenericChangedEventArgs<bool>
    {
        public IsMovingEventArgs()
        {
        }

        public IsMovingEventArgs(
            bool value, 
            [CallerMemberName] string propertyName = null, 
            object sender = null)
            : base(value, propertyName, sender)
        {
        }
    }
}

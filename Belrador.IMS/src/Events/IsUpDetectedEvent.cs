/*
 * Declares three Prism pub/sub events for up, sample and gripper detection, which share one
 * boolean payload type. When a publisher omits propertyName, the compiler fills it with the
 * calling member's name through CallerMemberName.
 */
using System.Runtime.CompilerServices;
using Belrador.MVVM.Events;
using Prism.Events;

namespace Belrador.IMS.Events
{
    public class IsUpDetectedEvent : PubSubEvent<IsDetectedEventArgs>
    {
    }

    public class IsSampleDetectedEvent : PubSubEvent<IsDetectedEventArgs>
    {
    }

    public class IsGripperDetectedEvent : PubSubEvent<IsDetectedEventArgs>
    {
    }

    public class IsDetectedEventArgs : GenericChangedEventArgs<bool>
    {
        public IsDetectedEventArgs()
        {
        }

        public IsDetectedEventArgs(
            bool value, 
            [CallerMemberName] string propertyName = null, 
            object sender = null)
            : base(value, propertyName, sender)
        {
        }
    }
}

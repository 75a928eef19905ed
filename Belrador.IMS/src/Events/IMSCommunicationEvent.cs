/*
 * Defines a Prism pub/sub event whose payload is a boolean change plus a Filter string, so
 * subscribers can tell communication states apart by filter.
 */
using Belrador.MVVM.Events;
using Prism.Events;

namespace Belrador.IMS.Events
{
    public class IMSCommunicationEvent : PubSubEvent<IMSCommunicationEventArgs>
    {

    }

    public class IMSCommunicationEventArgs : GenericChangedEventArgs<bool>
    {
        public IMSCommunicationEventArgs()
        {
        }

        public IMSCommunicationEventArgs(
            bool value, 
            string filter, 
            string propertyName = null, 
            object sender = null)
            : base(value, propertyName, sender)
        {
            Filter = filter;
        }

        /// <summary>
        /// Only the four-argument constructor sets this; the parameterless one leaves it null.
        /// </summary>
        public string Filter { get; private set; }
    }
}

/*
 * Boolean component showing whether a unicard link is communicating, typed to
 * UnicardCommunicationEvent. IsCommunicating is just the current Value under a more descriptive
 * name.
 */
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Belrador.SLX.Events.Handlers;
using Prism.Events;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
    [DebuggerStepThrough]
    internal class UnicardCommunication
        : ComponentValue<UnicardCommunicationEvent, UnicardCommunicationEventArgs, bool>, IComponentValue<bool>
    {
        public UnicardCommunication(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
        }

        public bool IsCommunicating => Value;
    }
}

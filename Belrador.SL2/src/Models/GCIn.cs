/*
 * A bool-valued board component whose behaviour is entirely inherited from UnicardComponent, typed
 * with GCInEvent and GCInEventArgs.
 */
using Prism.Events;
using Belrador.SLX.Events;

namespace Belrador.SL2.Models
{
    using Base;
    using Interfaces;

    internal class GCIn : UnicardComponent<GCInEvent, GCInEventArgs, bool>
    {
        public GCIn(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
        }
    }
}

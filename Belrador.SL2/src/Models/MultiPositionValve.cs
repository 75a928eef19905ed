/*
 * Integer unicard component for a valve position. It inherits a display name and a virtual flag
 * from UnicardComponent and has no further behaviour.
 */
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;


namespace Belrador.SL2.Models
{
    internal class MultiPositionValve
        : UnicardComponent<MultiPositionValveEvent, MultiPositionValveEventArgs, int>, IComponentValue<int>
    {
        public MultiPositionValve(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
        }
    }
}

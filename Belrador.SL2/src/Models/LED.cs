/*
 * Boolean unicard component for an LED. It gains a DisplayName and a virtual-component flag from
 * UnicardComponent and adds nothing of its own.
 */
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
    [DebuggerStepThrough]
    internal class LED
        : UnicardComponent<LEDEvent, LEDEventArgs, bool>, IComponentValue<bool>
    {
        public LED(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
        }
    }
}

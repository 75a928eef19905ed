/*
 * Byte-valued component for heater power, typed to HeaterPowerEvent. The byte type limits values
 * to 0–255. It adds nothing beyond passing the constructor through to ComponentValue.
 */
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Belrador.SLX.Events.Handlers;
using Prism.Events;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
    [DebuggerStepThrough]
    internal class HeaterPower
        : ComponentValue<HeaterPowerEvent, HeaterPowerEventArgs, byte>, IComponentValue<byte>
    {
        public HeaterPower(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
        }
    }
}

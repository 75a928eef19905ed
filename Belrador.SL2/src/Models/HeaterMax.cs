/*
 * A byte-valued component, used as a heater's maximum, with all behaviour inherited from
 * ComponentValue. The debugger steps over its code.
 */
using Prism.Events;
using Belrador.SLX.Events;

namespace Belrador.SL2.Models
{
    using Base;
    using Interfaces;
    using System.Diagnostics;

    [DebuggerStepThrough]
    internal sealed class HeaterMax : ComponentValue<HeaterMaxEvent, HeaterMaxEventArgs, byte>
    {
        public HeaterMax(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
        }
    }
}

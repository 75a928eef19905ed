/*
 * Boolean component for a data-received flag, typed to DataReceivedEvent. The using alias picks
 * the SLX DataReceivedEventArgs over the System.Diagnostics type of the same name.
 */
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;
using System.Diagnostics;
using DataReceivedEventArgs = Belrador.SLX.Events.DataReceivedEventArgs;

namespace Belrador.SL2.Models
{
    [DebuggerStepThrough]
    internal class DataReceived
        : ComponentValue<DataReceivedEvent, DataReceivedEventArgs, bool>, IComponentValue<bool>
    {
        public DataReceived(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
        }
    }
}

/*
 * Boolean component for a data-processed flag, tied to a board number, key and name and typed to
 * DataProcessedEvent. It adds no members beyond passing the constructor through to ComponentValue.
 */
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
    [DebuggerStepThrough]
    internal class DataProcessed
        : ComponentValue<DataProcessedEvent, DataProcessedEventArgs, bool>, IComponentValue<bool>
    {
        public DataProcessed(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
        }
    }
}

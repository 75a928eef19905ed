using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;

namespace Belrador.SL2.Models
{
    /// <summary>
    /// Setpoint value sent out for one board, held as an int.
    /// </summary>
    internal class Setpoint 
        : ComponentValue<SetpointOutEvent, SetpointOutEventArgs, int>, IComponentValue<int>
    {
        public Setpoint(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
        }
    }
}

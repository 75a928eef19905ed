using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
    /// <summary>
    /// Per-board flag that chooses whether the setpoint alias stands in for the setpoint.
    /// </summary>
    [DebuggerStepThrough]
    internal class SetpointAliasEnable
        : ComponentValue<SetpointAliasEnabledEvent, SetpointAliasEnabledEventArgs, bool>, IComponentValue<bool>
    {
        public SetpointAliasEnable(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
        }
    }
}

using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
    /// <summary>
    /// Alternative setpoint shown in place of the real setpoint when the alias is enabled.
    /// </summary>
    [DebuggerStepThrough]
    internal class SetpointAlias
        : ComponentValue<SetpointAliasEvent, SetpointAliasEventArgs, double>, IComponentValue<double>
    {
        public SetpointAlias(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
        }
    }
}

/*
 * Publishes a process's status text as StatusChangedEvent, taking the process name and group from
 * the shared base.
 */
using System.Diagnostics;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.Publishers.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Publishers
{
    [DebuggerStepThrough]
    public sealed class StatusPublisher : ProcessFilteredPubBase<StatusChangedEvent, StatusChangedEventArgs, string>
    {
        public StatusPublisher(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        public StatusPublisher(IEventAggregator eventAggregator, string processName, string processGroup) : base(eventAggregator, processName, processGroup)
        {
        }

        protected override StatusChangedEventArgs CreateEventArgs(string value, string filter,
            string propertyName = null, object sender = null)
        {
            // The name comes from Filter, set from the constructor's processName, and the group
            // from ProcessGroup, which is null with the one-argument constructor.
            return new StatusChangedEventArgs(value, Filter, ProcessGroup);
        }
    }
}

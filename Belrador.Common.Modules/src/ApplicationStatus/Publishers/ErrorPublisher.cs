/*
 * Publishes a process's error text as ErrorChangedEvent, taking the process name and group from
 * the shared base.
 */
using System.Diagnostics;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.Publishers.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Publishers
{
    [DebuggerStepThrough]
    public sealed class ErrorPublisher :
        ProcessFilteredPubBase<ErrorChangedEvent, ErrorChangedEventArgs, string>
    {
        public ErrorPublisher(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        public ErrorPublisher(IEventAggregator eventAggregator, string processName, string processGroup) : base(eventAggregator, processName, processGroup)
        {
        }

        protected override ErrorChangedEventArgs CreateEventArgs(string value, string filter,
            string propertyName = null, object sender = null)
        {
            // The process name comes from Filter, set from the constructor's processName, and the
            // group from ProcessGroup, which is null with the one-argument constructor.
            return new ErrorChangedEventArgs(value, Filter, ProcessGroup);
        }
    }
}

/*
 * Publishes a process's elapsed time as ElapsedChangedEvent, taking the process name and group
 * from the shared base.
 */
using System;
using System.Diagnostics;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.Publishers.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Publishers
{
    [DebuggerStepThrough]
    public sealed class ElapsedPublisher : ProcessFilteredPubBase<ElapsedChangedEvent, ElapsedChangedEventArgs, TimeSpan>
    {
        public ElapsedPublisher(IEventAggregator eventAggregator) : base(eventAggregator)
        {

        }

        public ElapsedPublisher(IEventAggregator eventAggregator, string processName, string processGroup) : base(eventAggregator, processName, processGroup)
        {
        
        }

        protected override ElapsedChangedEventArgs CreateEventArgs(TimeSpan value, string filter,
            string propertyName = null, object sender = null)
        {
            // The process name comes from Filter, the processName handed to the base constructor,
            // and the group comes from ProcessGroup. ProcessGroup is null when the one-argument
            // constructor was used.
            return new ElapsedChangedEventArgs(value, Filter, ProcessGroup, null);
        }
    }
}

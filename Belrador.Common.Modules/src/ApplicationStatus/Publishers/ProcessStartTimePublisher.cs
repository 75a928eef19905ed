/*
 * Publishes a process's nullable start time as ProcessStartTimeChangedEvent. ClearValue sends
 * null, because that is the default of DateTime?.
 */
using System;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.Publishers.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Publishers
{
    public sealed class ProcessStartTimePublisher : ProcessFilteredPubBase<ProcessStartTimeChangedEvent,
        ProcessStartTimeChangedEventArgs, DateTime?>
    {
        public ProcessStartTimePublisher(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        public ProcessStartTimePublisher(IEventAggregator eventAggregator, string processName, string processGroup) : base(eventAggregator, processName, processGroup)
        {
        }

        protected override ProcessStartTimeChangedEventArgs CreateEventArgs(DateTime? value, string filter,
            string propertyName = null, object sender = null)
        {
            // The name comes from Filter, which holds the constructor's processName, and the group
            // from ProcessGroup, which is null with the one-argument constructor.
            return new ProcessStartTimeChangedEventArgs(value, Filter, ProcessGroup);
        }
    }
}

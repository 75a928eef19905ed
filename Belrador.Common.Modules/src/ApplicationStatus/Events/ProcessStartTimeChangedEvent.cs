/*
 * Event and args for a process's start time, tagged with name and group under the fixed property
 * name ProcessStartTime. The value is nullable, and clearing the matching publisher sends null.
 */
using System;
using Belrador.Common.Modules.ApplicationStatus.Events.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Events
{
    public class ProcessStartTimeChangedEvent : PubSubEvent<ProcessStartTimeChangedEventArgs>
    {
    }

    public class ProcessStartTimeChangedEventArgs : ProcessFilteredEventArgsBase<DateTime?>
    {
        public ProcessStartTimeChangedEventArgs()
        { }

        public ProcessStartTimeChangedEventArgs(DateTime? value, string processName, string processGroup, object sender = null) : base(value, processName, processGroup, "ProcessStartTime", sender)
        { }

    }
}

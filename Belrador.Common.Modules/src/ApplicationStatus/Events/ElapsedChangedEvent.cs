/*
 * Event and args for the elapsed time of a named process. The args fix the property name to
 * Elapsed and pass the process name and group to the filtered base.
 */
using System;
using Belrador.Common.Modules.ApplicationStatus.Events.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Events
{
    public class ElapsedChangedEvent : PubSubEvent<ElapsedChangedEventArgs>
    {
    }

    public class ElapsedChangedEventArgs : ProcessFilteredEventArgsBase<TimeSpan>
    {
        public ElapsedChangedEventArgs()
        { }

        public ElapsedChangedEventArgs(TimeSpan value, string processName, string processGroup, object sender = null) : base(value, processName, processGroup, "Elapsed", sender)
        { }

    }

}

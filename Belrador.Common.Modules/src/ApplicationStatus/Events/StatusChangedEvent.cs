/*
 * Event and args for a process's status text, tagged with the process name and group and published
 * under the fixed property name Status.
 */
using Belrador.Common.Modules.ApplicationStatus.Events.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Events
{
    public class StatusChangedEvent : PubSubEvent<StatusChangedEventArgs>
    {
    }

    public class StatusChangedEventArgs : ProcessFilteredEventArgsBase<string>
    {
        public StatusChangedEventArgs()
        { }

        public StatusChangedEventArgs(string value, string processName, string processGroup, object sender = null) : base(value, processName, processGroup, "Status", sender)
        { }

    }
}

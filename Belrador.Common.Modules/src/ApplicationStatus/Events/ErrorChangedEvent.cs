/*
 * Event and args for a process's error text, tagged with the process name and group and published
 * under the fixed property name Error.
 */
using Belrador.Common.Modules.ApplicationStatus.Events.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Events
{
    public class ErrorChangedEvent : PubSubEvent<ErrorChangedEventArgs>
    {
    }

    public class ErrorChangedEventArgs : ProcessFilteredEventArgsBase<string>
    {
        public ErrorChangedEventArgs()
        { }

        public ErrorChangedEventArgs(string value, string processName, string processGroup, object sender = null) : base(value, processName, processGroup, "Error", sender)
        { }

    }
}

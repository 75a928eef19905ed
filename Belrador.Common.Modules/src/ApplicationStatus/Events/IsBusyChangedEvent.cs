/*
 * Event and args for a process's busy flag, tagged with the process name and group and published
 * under the fixed property name IsBusy.
 */
using Belrador.Common.Modules.ApplicationStatus.Events.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Events
{
    public class IsBusyChangedEvent : PubSubEvent<IsBusyChangedEventArgs>
    {
    }

    public class IsBusyChangedEventArgs : ProcessFilteredEventArgsBase<bool>
    {
        public IsBusyChangedEventArgs()
        { }

        public IsBusyChangedEventArgs(bool value, string processName, string processGroup, object sender = null) : base(value, processName, processGroup, "IsBusy", sender)
        { }

    }
}

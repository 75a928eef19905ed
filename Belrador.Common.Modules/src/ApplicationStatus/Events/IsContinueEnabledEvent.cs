/*
 * Event and args for whether a process may continue, tagged with its name and group and published
 * under the fixed property name IsContinueEnabled.
 */
using Belrador.Common.Modules.ApplicationStatus.Events.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Events
{
    public class IsContinueEnabledEvent : PubSubEvent<IsContinueEnabledEventArgs>
    {
    }

    public class IsContinueEnabledEventArgs : ProcessFilteredEventArgsBase<bool>
    {
        public IsContinueEnabledEventArgs()
        { }

        public IsContinueEnabledEventArgs(bool value, string processName, string processGroup, object sender = null) 
            : base(value, processName, processGroup, "IsContinueEnabled", sender)
        { }

    }
}

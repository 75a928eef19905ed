/*
 * Publishes whether a process may continue as IsContinueEnabledEvent, tagged with the process name
 * and group held by the shared base.
 */
using System.Diagnostics;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.Publishers.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Publishers
{
    [DebuggerStepThrough]
    public sealed class IsContinueEnabledPublisher :
        ProcessFilteredPubBase<IsContinueEnabledEvent, IsContinueEnabledEventArgs, bool>
    {
        public IsContinueEnabledPublisher(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        public IsContinueEnabledPublisher(IEventAggregator eventAggregator, string processName, string processGroup) : base(eventAggregator, processName, processGroup)
        {
        }

        protected override IsContinueEnabledEventArgs CreateEventArgs(bool value, string filter,
            string propertyName = null, object sender = null)
        {
            // The name comes from Filter, which holds the constructor's processName, and the group
            // from ProcessGroup, which is null with the one-argument constructor.
            return new IsContinueEnabledEventArgs(value, Filter, ProcessGroup);
        }
    }
}

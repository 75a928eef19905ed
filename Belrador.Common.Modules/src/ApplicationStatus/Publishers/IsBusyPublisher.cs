/*
 * Publishes a process's busy flag as IsBusyChangedEvent, tagged with the base's process name and
 * group.
 */
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.Publishers.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Publishers
{
    public sealed class IsBusyPublisher : ProcessFilteredPubBase<IsBusyChangedEvent, IsBusyChangedEventArgs, bool>
    {
        public IsBusyPublisher(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        public IsBusyPublisher(IEventAggregator eventAggregator, string processName, string processGroup) : base(eventAggregator, processName, processGroup)
        {
        }

        protected override IsBusyChangedEventArgs CreateEventArgs(bool value, string filter,
            string propertyName = null, object sender = null)
        {
            // The name comes from Filter, set from the constructor's processName, and the group
            // from ProcessGroup, which is null with the one-argument constructor.
            return new IsBusyChangedEventArgs(value, Filter, ProcessGroup);
        }
    }
}

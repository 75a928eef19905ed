/*
 * Publishes StepChangedEvent for a step id, optionally with a status and a group id, and stamps
 * each event with this publisher's process name and group. It holds no step value, so every
 * SetValue call publishes straight away.
 */
using Belrador.Common.Modules.StepStatus.Enums;
using Belrador.Common.Modules.StepStatus.Events;
using Belrador.MVVM.Models.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Publishers
{
    public sealed class StepStatePublisher : EventAggregatorBindableBase
    {
        public StepStatePublisher(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            // Without a process, the name and group are reported as the literal Any.
            ProcessName = "Any";
            ProcessGroup = "Any";
        }

        public StepStatePublisher(IEventAggregator eventAggregator, string processName, string processGroup) : base( eventAggregator)
        {
            ProcessName = processName;
            ProcessGroup = processGroup;
        }

        public string ProcessGroup { get; }

        public string ProcessName { get; }

        /// <summary>
        /// Only the id is sent, so StepChangedEventArgs receives no status from this overload.
        /// </summary>
        public void SetValue(string id)
        {
            RaiseStepChanged(id);
        }

        public void SetValue(string id, StepStatusTypes status)
        {
            RaiseStepChanged(id, status);
        }

        public void SetValue(string id, StepStatusTypes status, string groupId)
        {
            RaiseStepChanged(id, status, groupId);
        }

        private void RaiseStepChanged(string id, StepStatusTypes status)
        {
            // The null-conditional operator skips publishing when no aggregator is set.
            EventAggregator?.GetEvent<StepChangedEvent>().Publish(new StepChangedEventArgs(id, status, ProcessName, ProcessGroup));
        }

        private void RaiseStepChanged(string id)
        {
            EventAggregator?.GetEvent<StepChangedEvent>().Publish(new StepChangedEventArgs(id, ProcessName, ProcessGroup));
        }

        /// <summary>
        /// groupId is passed to the args alongside the ProcessGroup that is stamped on every event;
        /// the two are separate values.
        /// </summary>
        private void RaiseStepChanged(string id, StepStatusTypes status, string groupId)
        {
            EventAggregator?.GetEvent<StepChangedEvent>()
                .Publish(new StepChangedEventArgs(id, status, groupId, ProcessName, ProcessGroup));
        }
    }
}

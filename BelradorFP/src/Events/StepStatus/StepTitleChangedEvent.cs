using Belrador.MVVM.Events;
using Prism.Events;

namespace BelradorFP.Events.StepStatus
{
    public class StepTitleChangedEvent : PubSubEvent<StepTitleChangedEventArgs>
    {
        public StepTitleChangedEvent() { }
    }

    /// <summary>
    /// Title of the step status panel; the filter is the channel id.
    /// </summary>
    public class StepTitleChangedEventArgs : GenericChangedEventArgs<string, byte>
    {
        public StepTitleChangedEventArgs() { }

        public StepTitleChangedEventArgs(string value, byte filter) : base(value, filter, null, null)
        {
        }
    }
}

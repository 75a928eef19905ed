using Belrador.MVVM.Events;
using Prism.Events;

namespace BelradorFP.Events.StepStatus
{
    public class StepStatusChangedEvent : PubSubEvent<StepStatusChangedEventArgs>
    {
        public StepStatusChangedEvent() { }
    }

    /// <summary>
    /// Text of a step status line; the filter is the channel id. LineNumber 1 to 4 addresses one
    /// line with its active state; 0 is a message for the whole panel, shown in place of the steps.
    /// </summary>
    public class StepStatusChangedEventArgs : GenericChangedEventArgs<string, byte>
    {
        public StepStatusChangedEventArgs() { }

        public StepStatusChangedEventArgs(string value, byte filter) : this(value, filter, 0, false)
        {
        }

        public StepStatusChangedEventArgs(string value, byte filter, int lineNumber, bool isActive) : base(value, filter, null, null)
        {
            LineNumber = lineNumber;
            IsActive = isActive;
        }

        public int LineNumber { get; }

        public bool IsActive { get; }
    }
}

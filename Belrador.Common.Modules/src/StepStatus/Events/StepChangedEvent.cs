using Prism.Events;

namespace Belrador.Common.Modules.StepStatus.Events
{
    /// <summary>
    /// Publish/Subscribe event used to identify the step
    /// </summary>
    /// <seealso cref="PubSubEvent{StepChangedEventArgs}" />
    public class StepChangedEvent
          : PubSubEvent<StepChangedEventArgs>
    {
        /// <summary>
        /// Published with a step id and status. Step lists change that item's status and colours
        /// when it arrives.
        /// </summary>
        public StepChangedEvent()
        {
        }
    }
}

using Prism.Events;

namespace Belrador.Common.Modules.StepStatus.Events
{
    /// <summary>
    /// Class StepItemsAddedEvent.
    /// </summary>
    /// <seealso cref="PubSubEvent{StepItemsAddedEventArgs}" />
    public class StepItemsAddedEvent
        : PubSubEvent<StepItemsAddedEventArgs>
    {
    }
}

using Prism.Events;

namespace Norlanex.Infrastructure.Events {
/// <summary>
/// Prism event with no payload type of its own declared here.
/// </summary>
public class InstrumentRunTimeElapsedChangedEvent : PubSubEvent<InstrumentRunTimeElapsedChangedEventArgs> {
}
}

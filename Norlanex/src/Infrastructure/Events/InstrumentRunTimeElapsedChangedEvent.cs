/*
 * The args hold a TimeSpan value and pass it, with an optional property name and sender, to the
 * base class. Unlike several sibling events, these args carry no filter value of their own.
 */
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
/// <summary>
/// Prism event carrying the instrument's elapsed run time.
/// </summary>
public class InstrumentRunTimeElapsedChangedEvent : PubSubEvent<InstrumentRunTimeElapsedChangedEventArgs> {
}

public class InstrumentRunTimeElapsedChangedEventArgs : Belrador.MVVM.Events.GenericChangedEventArgs<System.TimeSpan> {
    public InstrumentRunTimeElapsedChangedEventArgs() {
    }

    public InstrumentRunTimeElapsedChangedEventArgs(System.TimeSpan value, string propertyName = null, object sender = null)
        : base(value, propertyName, sender) {
    }
}
}

/*
 * Prism pub-sub event whose payload is this library's property-change arguments.
 */
using Prism.Events;
using System.Diagnostics;

namespace Belrador.MVVM.Events
{
    [DebuggerStepThrough]
    public class PropertyChangedEvent : PubSubEvent<PropertyChangedEventArgs>
    { }
}

using Prism.Events;

using Belrador.SLX.Events.Base;

namespace Belrador.SLX.Events
{
    public class SafetyEvent : PubSubEvent<SafetyEventArgs>
    { }

    /// <summary>
    /// A zone's safety trip (Value true) or reset, with the reason; PropertyName is the zone.
    /// </summary>
    public class SafetyEventArgs : ComponentEventArgs<bool>
    {
        public SafetyEventArgs()
        { }

        public SafetyEventArgs(bool isSafetyTripped, string message, byte boardNumber, string propertyName = null, object sender = null)
            : base(isSafetyTripped, boardNumber, propertyName, sender)
        {
            Message = message;
        }

        public string Message { get; }

        public override string ToString() => $"{BoardNumber} {PropertyName}: {Message}";
    }
}

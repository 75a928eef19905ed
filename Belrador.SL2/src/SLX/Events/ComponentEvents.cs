/*
 * Declares one Prism event and one args class for each kind of board component, with its value
 * typed to the kind: bool for switches and link or data flags, double for readings, byte for
 * outputs and heater levels, int for gains, zeros and positions, and string for display names.
 * Every args class derives from ComponentEventArgs<T>, so a subscriber can filter on BoardNumber
 * and PropertyName. Each class has a parameterless constructor and a four-argument one that
 * forwards unchanged to the base. Because Prism keys events by type, kinds that carry the same
 * value type still reach only their own subscribers.
 */
using Prism.Events;

using Belrador.SLX.Events.Base;

namespace Belrador.SLX.Events
{
    // The event of each board component kind. ComponentValue builds the args through
    // Activator with (value, board number, name, key), so each keeps that constructor.

    public class DataProcessedEvent : PubSubEvent<DataProcessedEventArgs>
    { }

    /// <summary>
    /// In MultiUnicardDataProcessedEventArgs.Items each entry belongs to one board, so BoardNumber
    /// is what tells the entries apart.
    /// </summary>
    public class DataProcessedEventArgs : ComponentEventArgs<bool>
    {
        /// <summary>
        /// BoardNumber stays 0 here, because the base parameterless constructor assigns nothing and
        /// the property is get-only.
        /// </summary>
        public DataProcessedEventArgs()
        { }

        /// <summary>
        /// propertyName has no CallerMemberName here, so leaving it out passes null to the base
        /// rather than the caller's name, and filters on PropertyName then match nothing.
        /// </summary>
        public DataProcessedEventArgs(bool value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    /// <summary>
    /// Has the same payload shape as DataProcessedEvent but is a separate type, so a subscriber to
    /// one never receives the other.
    /// </summary>
    public class DataReceivedEvent : PubSubEvent<DataReceivedEventArgs>
    { }

    public class DataReceivedEventArgs : ComponentEventArgs<bool>
    {
        public DataReceivedEventArgs()
        { }

        public DataReceivedEventArgs(bool value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    /// <summary>
    /// GC input is read-only in IUnicardComponents (IComponentValue&lt;bool&gt;), while GCOut is
    /// the settable counterpart.
    /// </summary>
    public class GCInEvent : PubSubEvent<GCInEventArgs>
    { }

    public class GCInEventArgs : ComponentEventArgs<bool>
    {
        public GCInEventArgs()
        { }

        public GCInEventArgs(bool value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    public class GCOutEvent : PubSubEvent<GCOutEventArgs>
    { }

    public class GCOutEventArgs : ComponentEventArgs<bool>
    {
        public GCOutEventArgs()
        { }

        public GCOutEventArgs(bool value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    public class LEDEvent : PubSubEvent<LEDEventArgs>
    { }

    public class LEDEventArgs : ComponentEventArgs<bool>
    {
        public LEDEventArgs()
        { }

        public LEDEventArgs(bool value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    public class MPOSBitEvent : PubSubEvent<MPOSBitEventArgs>
    { }

    public class MPOSBitEventArgs : ComponentEventArgs<bool>
    {
        public MPOSBitEventArgs()
        { }

        public MPOSBitEventArgs(bool value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    /// <summary>
    /// Enablement travels as a bool here, apart from the double SetpointAlias value, so the two
    /// arrive as separate events.
    /// </summary>
    public class SetpointAliasEnabledEvent : PubSubEvent<SetpointAliasEnabledEventArgs>
    { }

    public class SetpointAliasEnabledEventArgs : ComponentEventArgs<bool>
    {
        public SetpointAliasEnabledEventArgs()
        { }

        public SetpointAliasEnabledEventArgs(bool value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    public class SolenoidEvent : PubSubEvent<SolenoidEventArgs>
    { }

    public class SolenoidEventArgs : ComponentEventArgs<bool>
    {
        public SolenoidEventArgs()
        { }

        public SolenoidEventArgs(bool value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    /// <summary>
    /// One of these per board is gathered into MultiUnicardCommunicationEventArgs.Items.
    /// </summary>
    public class UnicardCommunicationEvent : PubSubEvent<UnicardCommunicationEventArgs>
    { }

    public class UnicardCommunicationEventArgs : ComponentEventArgs<bool>
    {
        public UnicardCommunicationEventArgs()
        { }

        public UnicardCommunicationEventArgs(bool value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    /// <summary>
    /// The double payload matches the ICalibration&lt;double&gt; that GetAnalogIn returns.
    /// </summary>
    public class AnalogInEvent : PubSubEvent<AnalogInEventArgs>
    { }

    public class AnalogInEventArgs : ComponentEventArgs<double>
    {
        public AnalogInEventArgs()
        { }

        public AnalogInEventArgs(double value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    public class HeaterEvent : PubSubEvent<HeaterEventArgs>
    { }

    public class HeaterEventArgs : ComponentEventArgs<double>
    {
        public HeaterEventArgs()
        { }

        public HeaterEventArgs(double value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    /// <summary>
    /// The double payload matches the ICalibration&lt;double&gt; that GetPressureSensor returns.
    /// </summary>
    public class PressureSensorEvent : PubSubEvent<PressureSensorEventArgs>
    { }

    public class PressureSensorEventArgs : ComponentEventArgs<double>
    {
        public PressureSensorEventArgs()
        { }

        public PressureSensorEventArgs(double value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    public class SetpointAliasEvent : PubSubEvent<SetpointAliasEventArgs>
    { }

    public class SetpointAliasEventArgs : ComponentEventArgs<double>
    {
        public SetpointAliasEventArgs()
        { }

        public SetpointAliasEventArgs(double value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    public class ThermoCoupleEvent : PubSubEvent<ThermoCoupleEventArgs>
    { }

    public class ThermoCoupleEventArgs : ComponentEventArgs<double>
    {
        public ThermoCoupleEventArgs()
        { }

        public ThermoCoupleEventArgs(double value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    /// <summary>
    /// The double payload matches the ICalibration&lt;double&gt; that GetVoltageSensor returns.
    /// </summary>
    public class VoltageSensorEvent : PubSubEvent<VoltageSensorEventArgs>
    { }

    public class VoltageSensorEventArgs : ComponentEventArgs<double>
    {
        public VoltageSensorEventArgs()
        { }

        public VoltageSensorEventArgs(double value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    /// <summary>
    /// The byte payload matches the IComponentSetValue&lt;byte&gt; from the name-only GetAnalogOut
    /// overload.
    /// </summary>
    public class AnalogOutEvent : PubSubEvent<AnalogOutEventArgs>
    { }

    public class AnalogOutEventArgs : ComponentEventArgs<byte>
    {
        public AnalogOutEventArgs()
        { }

        public AnalogOutEventArgs(byte value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    /// <summary>
    /// The value is held to 0–255 by its byte type, as it is for HeaterPower.
    /// </summary>
    public class HeaterMaxEvent : PubSubEvent<HeaterMaxEventArgs>
    { }

    public class HeaterMaxEventArgs : ComponentEventArgs<byte>
    {
        public HeaterMaxEventArgs()
        { }

        public HeaterMaxEventArgs(byte value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    public class HeaterPowerEvent : PubSubEvent<HeaterPowerEventArgs>
    { }

    public class HeaterPowerEventArgs : ComponentEventArgs<byte>
    {
        public HeaterPowerEventArgs()
        { }

        public HeaterPowerEventArgs(byte value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    /// <summary>
    /// The int payload matches ICalibrationItem&lt;int&gt; Gain, and GainSetpointChanged is a
    /// separate type, so the pending Setpoint and the applied Value are told apart by event type.
    /// </summary>
    public class GainEvent : PubSubEvent<GainEventArgs>
    { }

    public class GainEventArgs : ComponentEventArgs<int>
    {
        public GainEventArgs()
        { }

        public GainEventArgs(int value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    public class GainSetpointChangedEvent : PubSubEvent<GainSetpointChangedEventArgs>
    { }

    public class GainSetpointChangedEventArgs : ComponentEventArgs<int>
    {
        public GainSetpointChangedEventArgs()
        { }

        public GainSetpointChangedEventArgs(int value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    /// <summary>
    /// The int position matches the IComponentSetValue&lt;int&gt; that GetMultiPositionValve
    /// returns.
    /// </summary>
    public class MultiPositionValveEvent : PubSubEvent<MultiPositionValveEventArgs>
    { }

    public class MultiPositionValveEventArgs : ComponentEventArgs<int>
    {
        public MultiPositionValveEventArgs()
        { }

        public MultiPositionValveEventArgs(int value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    public class SetpointOutEvent : PubSubEvent<SetpointOutEventArgs>
    { }

    public class SetpointOutEventArgs : ComponentEventArgs<int>
    {
        public SetpointOutEventArgs()
        { }

        public SetpointOutEventArgs(int value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    /// <summary>
    /// Zero and ZeroSetpointChanged split the applied value from the pending setpoint in the same
    /// way as the two gain events.
    /// </summary>
    public class ZeroEvent : PubSubEvent<ZeroEventArgs>
    { }

    public class ZeroEventArgs : ComponentEventArgs<int>
    {
        public ZeroEventArgs()
        { }

        public ZeroEventArgs(int value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    public class ZeroSetpointChangedEvent : PubSubEvent<ZeroSetpointChangedEventArgs>
    { }

    public class ZeroSetpointChangedEventArgs : ComponentEventArgs<int>
    {
        public ZeroSetpointChangedEventArgs()
        { }

        public ZeroSetpointChangedEventArgs(int value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }

    /// <summary>
    /// The string payload matches the IComponentSetValue&lt;string&gt; DisplayName of ICalibration,
    /// and nothing here rejects null.
    /// </summary>
    public class DisplayNameEvent : PubSubEvent<DisplayNameEventArgs>
    { }

    public class DisplayNameEventArgs : ComponentEventArgs<string>
    {
        public DisplayNameEventArgs()
        { }

        /// <summary>
        /// value and propertyName are both strings, so passing them in swapped order still compiles
        /// and yields an event for the wrong name.
        /// </summary>
        public DisplayNameEventArgs(string value, byte boardNumber, string propertyName = null, object sender = null)
            : base(value, boardNumber, propertyName, sender)
        { }
    }
}

/*
 * Describes a rotary valve position for display and voltage matching, and optionally types it
 * through a struct position type such as the valve position enums. IRotaryValvePosition adds a
 * voltage-window test and equality.
 */
using System;

namespace Belrador.IMS.RotaryValvePositions
{
    /// <summary>
    /// IEquatable lets collections and lookups compare positions through Equals rather than by
    /// reference.
    /// </summary>
    public interface IRotaryValvePosition : IRotaryValvePositionData, IEquatable<IRotaryValvePosition>
    {
        /// <summary>
        /// Implementations decide whether the given encoder voltage counts as being at this
        /// position.
        /// </summary>
        bool GetIsVoltageWithinWindow(double encoderVoltage);
    }

    public interface IRotaryValvePositionData
    {
        string DisplayName { get; }
        bool IsOffPosition { get; }
        double MaxVoltageWindow { get; }
        double MinVoltageWindow { get; }
        string NextPositionAsString { get; }
        string PositionAsString { get; }

        string PreviousPositionAsString { get; }
        double TargetVoltage { get; }
        bool VoltageWindowOverlaps { get; }

        string GetInfoString();
    }

    /// <summary>
    /// The struct constraint keeps TRotaryPosition a value type, such as an enum.
    /// </summary>
    public interface IRotaryValvePositionData<TRotaryPosition> : IRotaryValvePositionData where TRotaryPosition : struct
    {
        TRotaryPosition NextPosition { get; }
        TRotaryPosition Position { get; }
        TRotaryPosition PreviousPosition { get; }
    }

    /// <summary>
    /// Does not derive from IRotaryValvePositionData&lt;T&gt;. It declares the same three typed
    /// members itself, so one generic interface cannot stand in for the other.
    /// </summary>
    public interface IRotaryValvePosition<TRotaryPosition> : IRotaryValvePosition, IRotaryValvePositionData
        where TRotaryPosition : struct
    {
        TRotaryPosition NextPosition { get; }
        TRotaryPosition Position { get; }

        TRotaryPosition PreviousPosition { get; }
    }
}

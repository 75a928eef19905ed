/*
 * Exposes a position's data through read-only properties that read the data object on every
 * access, so later changes to that object show through. Equality and the hash code depend only on
 * TargetVoltage, so two positions with the same target voltage are equal whatever their names.
 * GetIsVoltageWithinWindow tests an encoder reading against the Min and Max window, with a
 * wrap-around rule when VoltageWindowOverlaps is set.
 */
using Belrador.MVVM;
using System;

namespace Belrador.IMS.RotaryValvePositions
{
    public abstract class RotaryValvePositionBase : IRotaryValvePosition, IRotaryValvePositionData, IEquatable<IRotaryValvePosition>
    {
        public RotaryValvePositionBase(RotaryValvePositionData rotaryPositionData)
        {
            Data = rotaryPositionData;
        }

        public string DisplayName => Data.DisplayName;

        public bool IsOffPosition => Data.IsOffPosition;

        public double MaxVoltageWindow => Data.MaxVoltageWindow;

        public double MinVoltageWindow => Data.MinVoltageWindow;

        public string NextPositionAsString => Data.NextPositionAsString;

        public string PositionAsString => Data.PositionAsString;

        public string PreviousPositionAsString => Data.PreviousPositionAsString;

        public double TargetVoltage => Data.TargetVoltage;

        public bool VoltageWindowOverlaps => Data.VoltageWindowOverlaps;

        protected IRotaryValvePositionData Data { get; }

        public bool Equals(IRotaryValvePosition other)
        {
            if (other == null)
                return false;

            if (TargetVoltage.Equals(other.TargetVoltage))
                return true;

            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Equals(object) needs the exact same runtime type, while Equals(IRotaryValvePosition)
            // accepts any implementation with an equal TargetVoltage, so the two overloads can
            // disagree.
            if (obj.GetType() != GetType())
                return false;

            return Equals(obj as IRotaryValvePosition);
        }

        public override int GetHashCode()
        {
            // The hash uses only TargetVoltage, which keeps it consistent with Equals.
            return unchecked(13 * 397) ^ TargetVoltage.GetHashCode();
        }

        public string GetInfoString()
        {
            return Data.GetInfoString();
        }

        public bool GetIsVoltageWithinWindow(double encoderVoltage)
        {
            // The window wraps past the end of the scale: with Min 4.9 and Max 0.1, readings of
            // 5.0 and 0.05 match but 2.5 does not.
            if (VoltageWindowOverlaps)
            {
                if (encoderVoltage >= MinVoltageWindow)
                    return true;

                if (encoderVoltage <= MaxVoltageWindow)
                    return true;

                return false;
            }

            // Both bounds are inclusive: with Min 1.9 and Max 2.1, a reading of 2.1 matches and
            // 2.11 does not.
            if (encoderVoltage < MinVoltageWindow)
                return false;

            if (encoderVoltage > MaxVoltageWindow)
                return false;

            return true;
        }
    }
}

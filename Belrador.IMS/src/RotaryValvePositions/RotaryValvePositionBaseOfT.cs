/*
 * Adds a typed position (next, current and previous) to the non-generic rotary valve position
 * base, and reads all three from the data object passed to the base constructor. Equality first
 * accepts whatever the base already counts as equal. It then accepts any typed position with the
 * same Position value, and finally defers to the base's non-generic equality.
 */
using System;

namespace Belrador.IMS.RotaryValvePositions
{
    public abstract class RotaryValvePositionBase<TRotaryPosition> : RotaryValvePositionBase, IRotaryValvePosition<TRotaryPosition>
        where TRotaryPosition : struct
    {
        public RotaryValvePositionBase(RotaryValvePositionData<TRotaryPosition> rotaryPositionData) : base(rotaryPositionData)
        {
        }

        #region Properties

        /// <summary>
        /// The 'as' cast yields null when the stored data does not implement the typed interface,
        /// and the three position getters then throw NullReferenceException.
        /// </summary>
        protected new IRotaryValvePositionData<TRotaryPosition> Data => base.Data as IRotaryValvePositionData<TRotaryPosition>;

        public TRotaryPosition NextPosition => Data.NextPosition;
        public TRotaryPosition Position => Data.Position;
        public TRotaryPosition PreviousPosition => Data.PreviousPosition;

        #endregion Properties

        #region Public Methods

        public bool Equals(IRotaryValvePosition<TRotaryPosition> other)
        {
            if (other == null)
            {
                return false;
            }

            // A matching Position alone is enough, whatever the next and previous positions hold.
            if (Position.Equals(other.Position))
            {
                return true;
            }

            if (((IEquatable<IRotaryValvePosition>)this).Equals(other))
            {
                return true;
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            if (base.Equals(obj))
            {
                return true;
            }

            // An obj that is not a typed position becomes null through 'as', so the typed overload
            // returns false.
            return Equals(obj as IRotaryValvePosition<TRotaryPosition>);
        }

        public override int GetHashCode()
        {
            // Hashing on Position alone keeps the hash in line with equality on the typed position.
            return Position.GetHashCode();
        }

        #endregion Public Methods
    }
}

/*
 * Keeps a list of positions plus a separate Unknown entry, and looks positions up by position
 * string, display name, encoder voltage or target voltage. Each lookup returns the first match in
 * list order, or UnknownPosition when nothing matches. UnknownPosition stays null until
 * SetUnknownPosition is called, so a miss before then returns null. The generic subclass narrows
 * results to IRotaryValvePosition<TPosition> with as-casts and adds a lookup by enum value.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belrador.IMS.RotaryValvePositions
{
    public abstract class RotaryValvePositionCollectionBase
    {
        public IEnumerable<IRotaryValvePosition> Positions => PositionsList;

        public IRotaryValvePosition UnknownPosition { get; private set; }

        public IRotaryValvePosition GetPosition(string position)
        {
            if (string.IsNullOrEmpty(position))
                return UnknownPosition;

            // String == is ordinal and case-sensitive, so "two" does not find "Two".
            var val = Positions.FirstOrDefault(q => q.PositionAsString == position);
            if (val == null)
                return UnknownPosition;

            return val;
        }

        public IRotaryValvePosition GetPositionByDisplayName(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
                return UnknownPosition;

            var val = Positions.FirstOrDefault(q => q.DisplayName == displayName);
            if (val == null)
                return UnknownPosition;

            return val;
        }

        public IRotaryValvePosition GetPositionByEncoderVoltage(double encoderVoltage)
        {
            // When encoder windows overlap, list order decides which position a reading maps to.
            var val = Positions.FirstOrDefault(q => q.GetIsVoltageWithinWindow(encoderVoltage));
            if (val == null)
                return UnknownPosition;

            return val;
        }

        public IRotaryValvePosition GetPositionByTargetVoltage(double targetVoltage)
        {
            // The comparison uses exact double equality, so a voltage that differs even in its
            // last bit falls back to Unknown.
            var val = Positions.FirstOrDefault(q => q.TargetVoltage == targetVoltage);
            if (val == null)
                return UnknownPosition;

            return val;
        }

        public void SetPosition(IRotaryValvePosition position)
        {
            // Contains and Remove use Equals, which RotaryValvePositionBase bases on
            // TargetVoltage, so the entry with the same target voltage is replaced and the new one
            // moves to the end of the list.
            if (Positions.Contains(position))
            {
                PositionsList.Remove(position);
            }

            PositionsList.Add(position);
        }

        public void SetPositions(IEnumerable<IRotaryValvePosition> positions)
        {
            // The list is emptied before the input is added, and duplicates within the input are
            // kept.
            if (PositionsList.Any())
            {
                PositionsList.Clear();
            }

            PositionsList.AddRange(positions);
        }

        public void SetUnknownPosition(IRotaryValvePosition unknownPosition)
        {
            UnknownPosition = unknownPosition;
        }

        /// <summary>
        /// Positions hands out this same list rather than a copy, so Set calls change what callers
        /// later enumerate.
        /// </summary>
        protected List<IRotaryValvePosition> PositionsList { get; } = new List<IRotaryValvePosition>();
    }

    public abstract class RotaryValvePositionCollectionBase<TPosition> : RotaryValvePositionCollectionBase where TPosition : struct
    {
        /// <summary>
        /// The as-cast yields null when the stored Unknown does not implement the generic
        /// interface.
        /// </summary>
        public new IRotaryValvePosition<TPosition> UnknownPosition => base.UnknownPosition as IRotaryValvePosition<TPosition>;

        public IRotaryValvePosition<TPosition> GetPosition(TPosition position)
        {
            // Unlike the other lookups, Cast throws if any stored position lacks the generic
            // interface instead of returning null.
            var val = Positions.Cast<IRotaryValvePosition<TPosition>>().FirstOrDefault(q => q.Position.Equals(position));
            if (val == null)
                return UnknownPosition;

            return val;
        }

        /// <summary>
        /// These hide the base methods with new, so a call through a base-class reference gets the
        /// non-generic result.
        /// </summary>
        public new IRotaryValvePosition<TPosition> GetPosition(string position)
        {
            return base.GetPosition(position) as IRotaryValvePosition<TPosition>;
        }

        public new IRotaryValvePosition<TPosition> GetPositionByDisplayName(string displayName)
        {
            return base.GetPositionByDisplayName(displayName) as IRotaryValvePosition<TPosition>;
        }

        public new IRotaryValvePosition<TPosition> GetPositionByEncoderVoltage(double encoderVoltage)
        {
            return base.GetPositionByEncoderVoltage(encoderVoltage) as IRotaryValvePosition<TPosition>;
        }

        public new IRotaryValvePosition<TPosition> GetPositionByTargetVoltage(double targetVoltage)
        {
            return base.GetPositionByTargetVoltage(targetVoltage) as IRotaryValvePosition<TPosition>;
        }
    }
}

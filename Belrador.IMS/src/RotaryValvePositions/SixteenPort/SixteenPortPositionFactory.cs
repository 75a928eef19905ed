/*
 * Builds sixteen-port positions from enum extension methods, filling each data field the same way
 * the eight-port factory does. The default collection comes from iterating every declared enum
 * value, skipping Unknown and Zero, so a new enum member joins the defaults without any change
 * here. Each call returns fresh instances.
 */
using Belrador.IMS.Extensions;
using System.Collections.ObjectModel;

namespace Belrador.IMS.RotaryValvePositions.SixteenPort
{
    internal static class SixteenPortPositionFactory
    {
        internal static SixteenPortPosition CreateDefault(Enums.SixteenPortValvePositions position)
        {
            return new SixteenPortPosition(new SixteenPortPositionData
            {
                IsOffPosition = position.GetIsOffPosition(),
                DisplayName = position.GetDisplayName(),
                MaxVoltageWindow = position.GetMaxVoltageWindow(),
                MinVoltageWindow = position.GetMinVoltageWindow(),
                NextPosition = position.GetNextPosition(),
                NextPositionAsString = position.GetNextPosition().AsString(),
                Position = position,
                PositionAsString = position.AsString(),
                PreviousPosition = position.GetPreviousPosition(),
                PreviousPositionAsString = position.GetPreviousPosition().AsString(),
                TargetVoltage = position.GetTargetVoltage(),
                VoltageWindowOverlaps = position.GetDoesVoltageWindowOverlap()
            });
        }

        internal static SixteenPortPosition CreateUnknownPosition() => CreateDefault(Enums.SixteenPortValvePositions.Unknown);

        internal static Collection<SixteenPortPosition> CreateDefaultCollection()
        {
            var positions = new Collection<SixteenPortPosition>();

            // Enum.GetValues returns the values sorted by their underlying numbers, and that order
            // sets list order and therefore which entry FirstOrDefault lookups find first.
            foreach (Enums.SixteenPortValvePositions position in System.Enum.GetValues(typeof(Enums.SixteenPortValvePositions)))
            {
                // Zero is excluded as well as Unknown, so neither is a default sixteen-port
                // position.
                if (position == Enums.SixteenPortValvePositions.Unknown || position == Enums.SixteenPortValvePositions.Zero)
                    continue;

                positions.Add(CreateDefault(position));
            }

            return positions;
        }
    }
}

/*
 * Holds default eight-port positions that are built once by the factory and maps an enum value to
 * its position, falling back to the shared Unknown instance on a miss.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Belrador.IMS.RotaryValvePositions.EightPort
{
    public static class DefaultEightPortPositions
    {
        public static EightPortPosition UnknownPosition { get; } = EightPortPositionFactory.CreateUnknownPosition();

        public static Collection<EightPortPosition> Positions { get; } = EightPortPositionFactory.CreateDefaultCollection();

        public static EightPortPosition GetPosition(Enums.EightPortValvePositions position)
        {
            var rotaryValvePosition = Positions.FirstOrDefault(q => q.Position == position);
            // Unknown is not in Positions, so asking for it also lands here.
            if (rotaryValvePosition == null)
                return UnknownPosition;

            return rotaryValvePosition;
        }
    }
}

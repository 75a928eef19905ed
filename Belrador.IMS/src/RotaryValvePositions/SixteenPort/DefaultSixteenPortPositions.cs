/*
 * Holds default sixteen-port positions built once by the factory and maps an enum value to its
 * position, falling back to the shared Unknown instance on a miss.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Belrador.IMS.RotaryValvePositions.SixteenPort
{
    public static class DefaultSixteenPortPositions
    {
        public static SixteenPortPosition UnknownPosition { get; } = SixteenPortPositionFactory.CreateUnknownPosition();

        /// <summary>
        /// Unlike UnknownPosition, this is a writable field, so assigning to it changes what
        /// GetPosition searches.
        /// </summary>
        public static Collection<SixteenPortPosition> Positions = SixteenPortPositionFactory.CreateDefaultCollection();

        public static SixteenPortPosition GetPosition(Enums.SixteenPortValvePositions position)
        {
            var rotaryValvePosition = Positions.FirstOrDefault(q => q.Position == position);
            // Zero and Unknown are not defaults here, so both come back as UnknownPosition.
            if (rotaryValvePosition == null)
                return UnknownPosition;

            return rotaryValvePosition;
        }
    }
}

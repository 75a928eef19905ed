using System;

using Belrador.IMS.Extensions;

namespace Belrador.IMS.Enums
{
    /// <summary>
    /// Text form and conversions for CommonValvePosition. A position the target valve lacks
    /// (a half position on sixteen ports, Nine and up on eight ports) converts to Unknown.
    /// </summary>
    public static class CommonValvePositionExtensions
    {
        /// <summary>
        /// "Position 1.5", "Position 12", or "Unknown".
        /// </summary>
        public static string GetDisplayName(this CommonValvePosition position)
        {
            EightPortValvePositions eightPort = position.ConvertToEightPortPosition();
            return eightPort != EightPortValvePositions.Unknown
                ? eightPort.GetDisplayName()
                : position.ConvertToSixteenPortPosition().GetDisplayName();
        }

        public static EightPortValvePositions ConvertToEightPortPosition(this CommonValvePosition position)
        {
            return Enum.TryParse(position.ToString(), out EightPortValvePositions result) ? result : EightPortValvePositions.Unknown;
        }

        public static SixteenPortValvePositions ConvertToSixteenPortPosition(this CommonValvePosition position)
        {
            return Enum.TryParse(position.ToString(), out SixteenPortValvePositions result) ? result : SixteenPortValvePositions.Unknown;
        }
    }
}

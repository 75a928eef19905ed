/*
 * Builds eight-port position objects by asking each enum value, through extension methods, for its
 * voltages, off flag, display name and neighbours. CreateDefault copies those answers into a fresh
 * EightPortPositionData and wraps it, so every call returns new instances. CreateDefaultCollection
 * lists sixteen values in a fixed order: Zero, then One to Eight in half steps. Unknown is left
 * out of that list and is built separately by CreateUnknownPosition through the same path, so its
 * fields come from the same extension methods.
 */
using Belrador.IMS.Enums;
using Belrador.IMS.Extensions;
using System.Collections.ObjectModel;

namespace Belrador.IMS.RotaryValvePositions.EightPort
{
    internal static class EightPortPositionFactory
    {
        internal static EightPortPosition CreateDefault(EightPortValvePositions position)
        {
            // The neighbours are stored both as enum values and as strings, because the
            // non-generic position base only exposes the string forms.
            return new EightPortPosition(new EightPortPositionData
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
        
        internal static Collection<EightPortPosition> CreateDefaultCollection()
        {
            // Callers that enumerate Positions see this order, and FirstOrDefault lookups return
            // the earliest matching entry.
            return new Collection<EightPortPosition>
            {
                CreateDefault(EightPortValvePositions.Zero),
                CreateDefault(EightPortValvePositions.One),
                CreateDefault(EightPortValvePositions.OneDotFive),
                CreateDefault(EightPortValvePositions.Two),
                CreateDefault(EightPortValvePositions.TwoDotFive),
                CreateDefault(EightPortValvePositions.Three),
                CreateDefault(EightPortValvePositions.ThreeDotFive),
                CreateDefault(EightPortValvePositions.Four),
                CreateDefault(EightPortValvePositions.FourDotFive),
                CreateDefault(EightPortValvePositions.Five),
                CreateDefault(EightPortValvePositions.FiveDotFive),
                CreateDefault(EightPortValvePositions.Six),
                CreateDefault(EightPortValvePositions.SixDotFive),
                CreateDefault(EightPortValvePositions.Seven),
                CreateDefault(EightPortValvePositions.SevenDotFive),
                CreateDefault(EightPortValvePositions.Eight)
            };
        }

        internal static EightPortPosition CreateUnknownPosition() => CreateDefault(EightPortValvePositions.Unknown);
    }
}

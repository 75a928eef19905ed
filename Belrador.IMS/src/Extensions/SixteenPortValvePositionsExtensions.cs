/*
 * Turns sixteen-port valve positions into text and passes voltage and stepping questions on to
 * SixteenPortValvePositionsHelper. This enum has whole positions only, Zero through Sixteen, plus
 * Unknown, with no half positions. GetDisplayName and AsString are parallel switches that must
 * both gain a case when a member is added, or that member reports "Error". The internal methods
 * hold no logic: each passes the position to the helper and returns its result, so voltages, off
 * state and neighbours are defined in the helper.
 */
using Belrador.Common.Extensions;
using Belrador.IMS.Enums;
using Belrador.IMS.Valves.SixteenPortValve;

namespace Belrador.IMS.Extensions
{
    /// <summary>
    /// Contains the extensions for use in the <see cref="SixteenPortValve"/>.
    /// </summary>
    public static class SixteenPortValvePositionsExtensions
    {
        /// <summary>
        /// Gets the display name of this position.
        /// </summary>
        /// <param name="position">The position to get the display name for.</param>
        /// <returns></returns>
        public static string GetDisplayName( this SixteenPortValvePositions position )
        {
            // Prefixes the number with "Position ", so Twelve gives "Position 12". Unknown gives
            // plain "Unknown", and a value with no case, such as a cast integer outside the named
            // members, gives "Error" instead of throwing.
            switch ( position )
            {
                case SixteenPortValvePositions.Zero:
                    return "Position 0";
                case SixteenPortValvePositions.One:
                    return "Position 1";
                case SixteenPortValvePositions.Two:
                    return "Position 2";
                case SixteenPortValvePositions.Three:
                    return "Position 3";
                case SixteenPortValvePositions.Four:
                    return "Position 4";
                case SixteenPortValvePositions.Five:
                    return "Position 5";
                case SixteenPortValvePositions.Six:
                    return "Position 6";
                case SixteenPortValvePositions.Seven:
                    return "Position 7";
                case SixteenPortValvePositions.Eight:
                    return "Position 8";
                case SixteenPortValvePositions.Nine:
                    return "Position 9";
                case SixteenPortValvePositions.Ten:
                    return "Position 10";
                case SixteenPortValvePositions.Eleven:
                    return "Position 11";
                case SixteenPortValvePositions.Twelve:
                    return "Position 12";
                case SixteenPortValvePositions.Thirteen:
                    return "Position 13";
                case SixteenPortValvePositions.Fourteen:
                    return "Position 14";
                case SixteenPortValvePositions.Fifteen:
                    return "Position 15";
                case SixteenPortValvePositions.Sixteen:
                    return "Position 16";
                case SixteenPortValvePositions.Unknown:
                    return "Unknown";
                default:
                    return "Error";
            }
        }
        /// <summary>
        /// The target voltage per position comes straight from the helper; nothing here checks or
        /// clamps it.
        /// </summary>
        internal static double GetTargetVoltage( this SixteenPortValvePositions position )
        {
            return SixteenPortValvePositionsHelper.GetTargetVoltage( position );
        }

        /// <summary>
        /// The helper alone decides which positions count as off; this wrapper exists so callers
        /// can write position.GetIsOffPosition().
        /// </summary>
        internal static bool GetIsOffPosition(this SixteenPortValvePositions position)
        {
            return SixteenPortValvePositionsHelper.GetIsOffPosition( position );
        }

        internal static SixteenPortValvePositions GetNextPosition(this SixteenPortValvePositions position)
        {
            // This calls the helper's GetNextPosition, while the eight-port extension of the same
            // name calls a half-position helper. Code that moves between valve types should not
            // assume the two step the same way.
            return SixteenPortValvePositionsHelper.GetNextPosition( position );
        }

        internal static SixteenPortValvePositions GetPreviousPosition(this SixteenPortValvePositions position)
        {
            // The backward step and what happens below Zero or from Unknown are decided by the
            // helper.
            return SixteenPortValvePositionsHelper.GetPreviousPosition( position );
        }

        internal static double GetMinVoltageWindow( this SixteenPortValvePositions position )
        {
            // The min and max window bounds come from two separate helper calls; callers that need
            // both call this and GetMaxVoltageWindow.
            return SixteenPortValvePositionsHelper.GetMinVoltageWindow( position );
        }

        internal static double GetMaxVoltageWindow( this SixteenPortValvePositions position )
        {
            return SixteenPortValvePositionsHelper.GetMaxVoltageWindow( position );
        }

        internal static bool GetDoesVoltageWindowOverlap( this SixteenPortValvePositions position )
        {
            // The overlap flag for this position is read from the helper, as the voltage window
            // values are.
            return SixteenPortValvePositionsHelper.GetDoesVoltageWindowOverlap( position );
        }

        /// <summary>
        /// Returns the bare number, for example Ten gives "10". Because labels from "10" to "16"
        /// are two characters, sorting these strings as text puts "10" before "2". Unknown and
        /// unmatched values give "Unknown" and "Error", as in GetDisplayName.
        /// </summary>
        public static string AsString( this SixteenPortValvePositions position )
        {
            switch ( position )
            {
                case SixteenPortValvePositions.Zero:
                    return "0";
                case SixteenPortValvePositions.One:
                    return "1";
                case SixteenPortValvePositions.Two:
                    return "2";
                case SixteenPortValvePositions.Three:
                    return "3";
                case SixteenPortValvePositions.Four:
                    return "4";
                case SixteenPortValvePositions.Five:
                    return "5";
                case SixteenPortValvePositions.Six:
                    return "6";
                case SixteenPortValvePositions.Seven:
                    return "7";
                case SixteenPortValvePositions.Eight:
                    return "8";
                case SixteenPortValvePositions.Nine:
                    return "9";
                case SixteenPortValvePositions.Ten:
                    return "10";
                case SixteenPortValvePositions.Eleven:
                    return "11";
                case SixteenPortValvePositions.Twelve:
                    return "12";
                case SixteenPortValvePositions.Thirteen:
                    return "13";
                case SixteenPortValvePositions.Fourteen:
                    return "14";
                case SixteenPortValvePositions.Fifteen:
                    return "15";
                case SixteenPortValvePositions.Sixteen:
                    return "16";
                case SixteenPortValvePositions.Unknown:
                    return "Unknown";
                default:
                    return "Error";
            }
        }
    }
}

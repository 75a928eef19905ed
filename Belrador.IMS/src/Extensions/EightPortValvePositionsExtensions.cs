/*
 * Turns eight-port valve positions into text and passes voltage and stepping questions on to
 * EightPortValvePositionsHelper. AsString and GetDisplayName are two parallel switches over the
 * same sixteen named positions (0 through 8 and the seven half positions 1.5 through 7.5) plus
 * Unknown. A member added to the enum must be added to both switches, or both will report it as
 * "Error". The internal methods add no logic: each hands the position to the helper and returns
 * its answer unchanged, so any position's voltage, off state or neighbour is defined there and not
 * here.
 */
using Belrador.Common.Extensions;
using Belrador.IMS.Enums;
using Belrador.IMS.Valves.EightPortValve;

namespace Belrador.IMS.Extensions
{
    public static class EightPortValvePositionsExtensions
    {
        /// <summary>
        /// Returns the bare numeric label, so OneDotFive gives "1.5" and Eight gives "8". Unknown
        /// gives the word "Unknown". A value with no case, such as an integer cast to the enum,
        /// falls to default and gives "Error" rather than throwing.
        /// </summary>
        public static string AsString( this EightPortValvePositions position )
        {
            switch ( position )
            {
                case EightPortValvePositions.Zero:
                    return "0";
                case EightPortValvePositions.One:
                    return "1";
                case EightPortValvePositions.Two:
                    return "2";
                case EightPortValvePositions.Three:
                    return "3";
                case EightPortValvePositions.Four:
                    return "4";
                case EightPortValvePositions.Five:
                    return "5";
                case EightPortValvePositions.Six:
                    return "6";
                case EightPortValvePositions.Seven:
                    return "7";
                case EightPortValvePositions.Eight:
                    return "8";
                case EightPortValvePositions.OneDotFive:
                    return "1.5";
                case EightPortValvePositions.TwoDotFive:
                    return "2.5";
                case EightPortValvePositions.ThreeDotFive:
                    return "3.5";
                case EightPortValvePositions.FourDotFive:
                    return "4.5";
                case EightPortValvePositions.FiveDotFive:
                    return "5.5";
                case EightPortValvePositions.SixDotFive:
                    return "6.5";
                case EightPortValvePositions.SevenDotFive:
                    return "7.5";
                case EightPortValvePositions.Unknown:
                    return "Unknown";
                default:
                    return "Error";
            }
        }

        /// <summary>
        /// Gets the display name of this position.
        /// </summary>
        /// <param name="position">The position to get the display name for.</param>
        /// <returns></returns>
        public static string GetDisplayName( this EightPortValvePositions position )
        {
            // Uses the same mapping as AsString with "Position " in front, so SevenDotFive gives
            // "Position 7.5". Unknown and unmatched values come back without the prefix, as
            // "Unknown" and "Error", so callers can't tell an invalid value from a real position
            // by looking for the prefix.
            switch ( position )
            {
                case EightPortValvePositions.Zero:
                    return "Position 0";
                case EightPortValvePositions.One:
                    return "Position 1";
                case EightPortValvePositions.Two:
                    return "Position 2";
                case EightPortValvePositions.Three:
                    return "Position 3";
                case EightPortValvePositions.Four:
                    return "Position 4";
                case EightPortValvePositions.Five:
                    return "Position 5";
                case EightPortValvePositions.Six:
                    return "Position 6";
                case EightPortValvePositions.Seven:
                    return "Position 7";
                case EightPortValvePositions.Eight:
                    return "Position 8";
                case EightPortValvePositions.OneDotFive:
                    return "Position 1.5";
                case EightPortValvePositions.TwoDotFive:
                    return "Position 2.5";
                case EightPortValvePositions.ThreeDotFive:
                    return "Position 3.5";
                case EightPortValvePositions.FourDotFive:
                    return "Position 4.5";
                case EightPortValvePositions.FiveDotFive:
                    return "Position 5.5";
                case EightPortValvePositions.SixDotFive:
                    return "Position 6.5";
                case EightPortValvePositions.SevenDotFive:
                    return "Position 7.5";
                case EightPortValvePositions.Unknown:
                    return "Unknown";
                default:
                    return "Error";
            }
        }

        /// <summary>
        /// Do the voltage windows overlap for this position?
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        internal static bool GetDoesVoltageWindowOverlap( this EightPortValvePositions position )
        {
            // The overlap answer comes from the helper for this one position; this method only
            // lets callers write it as position.GetDoesVoltageWindowOverlap().
            return EightPortValvePositionsHelper.GetDoesVoltageWindowOverlap( position );
        }

        internal static bool GetIsOffPosition( this EightPortValvePositions position )
        {
            return EightPortValvePositionsHelper.GetIsOffPosition( position );
        }

        /// <summary>
        /// Gets the maximum voltage window for the position.
        /// </summary>
        internal static double GetMaxVoltageWindow( this EightPortValvePositions position )
        {
            // The max and min window bounds are looked up separately through the helper, so a
            // caller wanting the full window for a position makes two calls, this one and
            // GetMinVoltageWindow.
            return EightPortValvePositionsHelper.GetMaxVoltageWindow( position );
        }

        internal static double GetMinVoltageWindow( this EightPortValvePositions position )
        {
            return EightPortValvePositionsHelper.GetMinVoltageWindow( position );
        }

        /// <summary>
        /// The result is whatever EightPortValvePositionsHelper.GetHalfPositionForward returns. The
        /// name here says next position, but the helper called is the half-position one, unlike the
        /// sixteen-port extension, which calls a helper named GetNextPosition.
        /// </summary>
        internal static EightPortValvePositions GetNextPosition( this EightPortValvePositions position )
        {
            return EightPortValvePositionsHelper.GetHalfPositionForward( position );
        }

        internal static EightPortValvePositions GetPreviousPosition( this EightPortValvePositions position )
        {
            // This mirrors GetNextPosition and goes through the helper's GetHalfPositionBack, so
            // what a backward step means for Zero or Unknown is decided by the helper.
            return EightPortValvePositionsHelper.GetHalfPositionBack( position );
        }

        internal static double GetTargetVoltage( this EightPortValvePositions position )
        {
            // The target voltage for each position lives in the helper; changing the voltage table
            // there changes every caller of this extension.
            return EightPortValvePositionsHelper.GetTargetVoltage( position );
        }
    }
}

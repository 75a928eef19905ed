/*
 * Translates EightPortValvePositions values to and from two other forms: an integer code and a
 * display string. Whole positions Zero through Eight map to their own number and string. Each half
 * position maps to the integer made of its two digits, so OneDotFive is 15 and SevenDotFive is 75,
 * and to a decimal string such as "1.5". Each method is a fixed switch table with no arithmetic or
 * parsing, so ConvertToInt32 and GetPositionFromInt32 undo each other over the sixteen listed
 * positions, as do ConvertToString and GetPositionFromString. Adding a position means editing all
 * four tables together.
 */
namespace Belrador.IMS.Valves.EightPortValve
{
    using System;
    using Belrador.IMS.Enums;

    /// <summary>
    /// EightPortValvePositionsConverter class used to convert a
    /// EightPortValvePosition Enum to a string and vice-versa.
    /// </summary>
    public static class EightPortValvePositionsConverter
    {
        #region Methods

        /// <summary>
        /// Converts the <paramref name="position">position</paramref> enum to an int.
        /// </summary>
        /// <param name="position">The enum.</param>
        /// <returns>int; -1 for an unrecognized position.</returns>
        public static int ConvertToInt32(EightPortValvePositions position)
        {
            // Every position except Unknown is listed, so Unknown and any value that matches no
            // named member fall to default and yield -1. No case produces -1, so it cannot be
            // mistaken for a real position.
            switch (position)
            {
                case EightPortValvePositions.Zero:
                    return 0;

                case EightPortValvePositions.One:
                    return 1;

                // Half positions get two-digit codes because an int cannot hold 1.5. The codes 15
                // through 75 never equal the whole-position codes 0 through 8, which keeps
                // GetPositionFromInt32 unambiguous.
                case EightPortValvePositions.OneDotFive:
                    return 15;

                case EightPortValvePositions.Two:
                    return 2;

                case EightPortValvePositions.TwoDotFive:
                    return 25;

                case EightPortValvePositions.Three:
                    return 3;

                case EightPortValvePositions.ThreeDotFive:
                    return 35;

                case EightPortValvePositions.Four:
                    return 4;

                case EightPortValvePositions.FourDotFive:
                    return 45;

                case EightPortValvePositions.Five:
                    return 5;

                case EightPortValvePositions.FiveDotFive:
                    return 55;

                case EightPortValvePositions.Six:
                    return 6;

                case EightPortValvePositions.SixDotFive:
                    return 65;

                case EightPortValvePositions.Seven:
                    return 7;

                case EightPortValvePositions.SevenDotFive:
                    return 75;

                case EightPortValvePositions.Eight:
                    return 8;

                // For example, ConvertToInt32(EightPortValvePositions.Unknown) returns -1, and
                // GetPositionFromInt32(-1) maps it back to Unknown.
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Converts the <paramref name="position">position</paramref> enum value to its equivalent string value.
        /// </summary>
        /// <param name="position">The enum.</param>
        /// <exception cref="ArgumentOutOfRangeException">GetPositionName: Invalid position</exception>
        /// <returns>The equivalent string value.</returns>
        public static string ConvertToString(EightPortValvePositions position)
        {
            // Unlike ConvertToInt32, this table has an explicit Unknown case. Its strings match
            // GetPositionFromString's cases exactly, so passing a position through both methods
            // gives back the same position.
            switch (position)
            {
                case EightPortValvePositions.Zero:
                    return "0";

                case EightPortValvePositions.One:
                    return "1";

                case EightPortValvePositions.OneDotFive:
                    // The half-position strings are literals, not formatted numbers, so they
                    // always use a period as the decimal separator whatever the current culture
                    // is.
                    return "1.5";

                case EightPortValvePositions.Two:
                    return "2";

                case EightPortValvePositions.TwoDotFive:
                    return "2.5";

                case EightPortValvePositions.Three:
                    return "3";

                case EightPortValvePositions.ThreeDotFive:
                    return "3.5";

                case EightPortValvePositions.Four:
                    return "4";

                case EightPortValvePositions.FourDotFive:
                    return "4.5";

                case EightPortValvePositions.Five:
                    return "5";

                case EightPortValvePositions.FiveDotFive:
                    return "5.5";

                case EightPortValvePositions.Six:
                    return "6";

                case EightPortValvePositions.SixDotFive:
                    return "6.5";

                case EightPortValvePositions.Seven:
                    return "7";

                case EightPortValvePositions.SevenDotFive:
                    return "7.5";

                case EightPortValvePositions.Eight:
                    return "8";

                case EightPortValvePositions.Unknown:
                    return "Unknown";

                // Only an integer cast to the enum that matches no named member reaches this
                // branch. Callers working with raw casts must be ready for
                // ArgumentOutOfRangeException here, whereas the other three methods fall back to a
                // value instead of throwing.
                default:
                    throw new ArgumentOutOfRangeException("GetPositionName: Invalid position");
            }
        }

        /// <summary>
        /// Gets the position from int32.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>EightPortValvePositions.</returns>
        public static EightPortValvePositions GetPositionFromInt32(int value)
        {
            // Each case here mirrors one in ConvertToInt32, so a code produced by that method maps
            // back to the same position.
            switch (value)
            {
                case 0:
                    return EightPortValvePositions.Zero;

                case 1:
                    return EightPortValvePositions.One;

                // Here 15 means OneDotFive, not a fifteenth port, because no whole position on
                // this valve goes above 8.
                case 15:
                    return EightPortValvePositions.OneDotFive;

                case 2:
                    return EightPortValvePositions.Two;

                case 25:
                    return EightPortValvePositions.TwoDotFive;

                case 3:
                    return EightPortValvePositions.Three;

                case 35:
                    return EightPortValvePositions.ThreeDotFive;

                case 4:
                    return EightPortValvePositions.Four;

                case 45:
                    return EightPortValvePositions.FourDotFive;

                case 5:
                    return EightPortValvePositions.Five;

                case 55:
                    return EightPortValvePositions.FiveDotFive;

                case 6:
                    return EightPortValvePositions.Six;

                case 65:
                    return EightPortValvePositions.SixDotFive;

                case 7:
                    return EightPortValvePositions.Seven;

                case 75:
                    return EightPortValvePositions.SevenDotFive;

                case 8:
                    return EightPortValvePositions.Eight;

                // Any other integer gives Unknown rather than throwing. That includes -1 from
                // ConvertToInt32 and unused values such as 9 or 10.
                default:
                    return EightPortValvePositions.Unknown;
            }
        }

        /// <summary>
        /// Gets the position from string.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <returns>EightPortValvePositions.</returns>
        public static EightPortValvePositions GetPositionFromString(string value)
        {
            // Null and empty input return Unknown before the switch, so missing text never throws.
            if (string.IsNullOrEmpty(value))
            {
                return EightPortValvePositions.Unknown;
            }

            // Matching is exact and ordinal, so "1.50", " 2", "02" or "1,5" find no case and give
            // Unknown. Trimming or reformatting is left to the caller.
            switch (value)
            {
                case "0":
                    return EightPortValvePositions.Zero;

                case "1":
                    return EightPortValvePositions.One;

                case "1.5":
                    return EightPortValvePositions.OneDotFive;

                case "2":
                    return EightPortValvePositions.Two;

                case "2.5":
                    return EightPortValvePositions.TwoDotFive;

                case "3":
                    return EightPortValvePositions.Three;

                case "3.5":
                    return EightPortValvePositions.ThreeDotFive;

                case "4":
                    return EightPortValvePositions.Four;

                case "4.5":
                    return EightPortValvePositions.FourDotFive;

                case "5":
                    return EightPortValvePositions.Five;

                case "5.5":
                    return EightPortValvePositions.FiveDotFive;

                case "6":
                    return EightPortValvePositions.Six;

                case "6.5":
                    return EightPortValvePositions.SixDotFive;

                case "7":
                    return EightPortValvePositions.Seven;

                case "7.5":
                    return EightPortValvePositions.SevenDotFive;

                case "8":
                    return EightPortValvePositions.Eight;

                // This branch also catches "Unknown", the text ConvertToString returns for
                // Unknown, so that pair still maps back to Unknown.
                default:
                    return EightPortValvePositions.Unknown;
            }
        }

        #endregion Methods
    }
}

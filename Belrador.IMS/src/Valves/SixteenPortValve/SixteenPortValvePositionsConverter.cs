/*
 * Converts SixteenPortValvePositions to and from an integer and a display string, with each whole
 * position from Zero through Sixteen mapped to its own number. ConvertToString is the master
 * table: ConvertToInt32 parses its output instead of keeping a second switch. GetPositionFromInt32
 * and GetPositionFromString are separate switch tables that must be kept in line with it.
 * SixteenPortValvePositionsHelper feeds ConvertToInt32 into its target-voltage formula, so Two
 * becomes 2 and gives 4.84 - 0.312 × (2 - 1) = 4.528 volts.
 */
namespace Belrador.IMS.Valves.SixteenPortValve
{
    using Belrador.IMS.Enums;

    /// <summary>
    /// SixteenPortValvePositionsConverter class used to convert a
    /// SixteenPortValvePosition Enum to a string and vice-versa.
    /// </summary>
    
    public static class SixteenPortValvePositionsConverter
    {
        #region Methods

        /// <summary>
        /// Converts the <paramref name="position"/> enum to an int.
        /// </summary>
        /// <param name="position">The enum to convert to an int.</param>
        /// <returns>int.</returns>
        public static int ConvertToInt32(SixteenPortValvePositions position)
        {
            // The integer comes from parsing the string, so Ten gives "10" and then 10. Unknown,
            // and any value matching no named member, gives "Unknown", which fails to parse, so
            // the result is 0, the same number Zero gives.
            return int.TryParse(ConvertToString(position), out int result) ? result : 0;
        }

        /// <summary>
        /// Converts the <paramref name="position"/> enum value to its equivalent string value.
        /// </summary>
        /// <param name="position">The enum.</param>
        /// <returns>The equivalent string value.</returns>
        public static string ConvertToString(SixteenPortValvePositions position)
        {
            // There is no case for Unknown. It and any unnamed enum value fall to default, which
            // returns "Unknown" rather than throwing as the eight-port converter does.
            switch (position)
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

                // Sixteen is the highest position. The helper's ordered list runs One to Sixteen
                // and wraps from Sixteen back to One, leaving Zero out.
                case SixteenPortValvePositions.Sixteen:
                    return "16";

                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Gets the position from int32.
        /// </summary>
        /// <param name="value">The enum value</param>
        /// <returns>SixteenPortValvePositions.</returns>
        public static SixteenPortValvePositions GetPositionFromInt32(int value)
        {
            // Integers map straight to the position with the same number, so
            // GetPositionFromInt32(ConvertToInt32(p)) returns p for every named position from Zero
            // to Sixteen.
            switch (value)
            {
                case 0:
                    return SixteenPortValvePositions.Zero;

                case 1:
                    return SixteenPortValvePositions.One;

                case 2:
                    return SixteenPortValvePositions.Two;

                case 3:
                    return SixteenPortValvePositions.Three;

                case 4:
                    return SixteenPortValvePositions.Four;

                case 5:
                    return SixteenPortValvePositions.Five;

                case 6:
                    return SixteenPortValvePositions.Six;

                case 7:
                    return SixteenPortValvePositions.Seven;

                case 8:
                    return SixteenPortValvePositions.Eight;

                case 9:
                    return SixteenPortValvePositions.Nine;

                case 10:
                    return SixteenPortValvePositions.Ten;

                case 11:
                    return SixteenPortValvePositions.Eleven;

                case 12:
                    return SixteenPortValvePositions.Twelve;

                case 13:
                    return SixteenPortValvePositions.Thirteen;

                case 14:
                    return SixteenPortValvePositions.Fourteen;

                case 15:
                    return SixteenPortValvePositions.Fifteen;

                case 16:
                    return SixteenPortValvePositions.Sixteen;

                // Negative numbers and anything above 16 give Unknown, while 0 is a real case and
                // gives Zero.
                default:
                    return SixteenPortValvePositions.Unknown;
            }
        }

        /// <summary>
        /// Gets the position from string.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <returns>SixteenPortValvePositions.</returns>
        public static SixteenPortValvePositions GetPositionFromString(string value)
        {
            // Null and empty strings return Unknown without reaching the switch.
            if (string.IsNullOrEmpty(value))
            {
                return SixteenPortValvePositions.Unknown;
            }

            // Comparison is exact and ordinal, so "07", " 7" or "7.0" give Unknown. Two-digit
            // positions need both digits: "12" gives Twelve, while "1" alone gives One.
            switch (value)
            {
                case "0":
                    return SixteenPortValvePositions.Zero;

                case "1":
                    return SixteenPortValvePositions.One;

                case "2":
                    return SixteenPortValvePositions.Two;

                case "3":
                    return SixteenPortValvePositions.Three;

                case "4":
                    return SixteenPortValvePositions.Four;

                case "5":
                    return SixteenPortValvePositions.Five;

                case "6":
                    return SixteenPortValvePositions.Six;

                case "7":
                    return SixteenPortValvePositions.Seven;

                case "8":
                    return SixteenPortValvePositions.Eight;

                case "9":
                    return SixteenPortValvePositions.Nine;

                case "10":
                    return SixteenPortValvePositions.Ten;

                case "11":
                    return SixteenPortValvePositions.Eleven;

                case "12":
                    return SixteenPortValvePositions.Twelve;

                case "13":
                    return SixteenPortValvePositions.Thirteen;

                case "14":
                    return SixteenPortValvePositions.Fourteen;

                case "15":
                    return SixteenPortValvePositions.Fifteen;

                case "16":
                    return SixteenPortValvePositions.Sixteen;

                // "Unknown", the default text from ConvertToString, ends up here too and maps back
                // to Unknown.
                default:
                    return SixteenPortValvePositions.Unknown;
            }
        }

        #endregion Methods
    }
}

using Norlanex.Infrastructure.Enums;

namespace Norlanex.Infrastructure.Extensions
{
    /// <summary>
    /// Converts valve position settings to counts and display text.
    /// </summary>
    public static class NumberOfPositionsExtensions
    {
        /// <summary>
        /// Return an int representation of the passed in number of positions value
        /// </summary>
        /// <param name="numberOfPositions"></param>
        /// <returns></returns>
        public static int AsInt(this NumberOfPositions numberOfPositions)
        {
            switch (numberOfPositions)
            {
                case NumberOfPositions.One:
                    return 1;
                case NumberOfPositions.Eight:
                    return 8;
                case NumberOfPositions.Sixteen:
                    return 16;
                default:
                    // An unrecognised value maps to 0 positions, so totals built from it add
                    // nothing.
                    return 0;
            }
        }

        /// <summary>
        /// Converts a NumberOfPositions into a string
        /// </summary>
        /// <param name="numberOfPositions"></param>
        /// <returns></returns>
        public static string GetDisplayName(this NumberOfPositions numberOfPositions)
        {
            switch (numberOfPositions)
            {
                case NumberOfPositions.One:
                    return "1 Position";
                case NumberOfPositions.Eight:
                    return "8 Positions";
                case NumberOfPositions.Sixteen:
                    return "16 Positions";
                default:
                    // Unknown values show as "None", matching the zero count returned by AsInt.
                    return "None";
            }
        }
    }
}

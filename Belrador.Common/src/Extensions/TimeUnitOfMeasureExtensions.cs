/*
 * Converts a TimeUnitOfMeasure into a capitalised plural label or a lowercase short form. Any
 * value other than Minute, Hour and Day gives "None" from both methods.
 */
using Belrador.Common.Enums;

namespace Belrador.Common.Extensions
{
    public static class TimeUnitOfMeasureExtensions
    {
        public static string GetDisplayName(this TimeUnitOfMeasure value)
        {
            switch (value)
            {
                case TimeUnitOfMeasure.Minute:
                    return "Minutes";

                case TimeUnitOfMeasure.Hour:
                    return "Hours";

                case TimeUnitOfMeasure.Day:
                    return "Days";

                default:
                    return "None";
            }
        }

        /// <summary>
        /// Only Minute is shortened ("mins"); Hour and Day give the same word as their label in
        /// lower case, e.g. "hours".
        /// </summary>
        public static string GetUnitAbbreviation(this TimeUnitOfMeasure value)
        {
            switch (value)
            {
                case TimeUnitOfMeasure.Minute:
                    return "mins";

                case TimeUnitOfMeasure.Hour:
                    return "hours";

                case TimeUnitOfMeasure.Day:
                    return "days";

                default:
                    return "None";
            }
        }
    }
}

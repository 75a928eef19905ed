/*
 * Maps each LengthUnitOfMeasure to a full label for display and to a short symbol for values. Both
 * switches return "None" for any other enum value, including an unset value or an out-of-range
 * cast.
 */
using Belrador.Common.Enums;

namespace Belrador.Common.Extensions
{
    public static class LengthUnitOfMeasureExtensions
    {
        public static string GetDisplayName(this LengthUnitOfMeasure value)
        {
            switch (value)
            {
                case LengthUnitOfMeasure.Foot:
                    return "Foot (ft)";

                case LengthUnitOfMeasure.Meter:
                    return "Meter (m)";

                default:
                    return "None";
            }
        }

        /// <summary>
        /// Returns only the symbol, e.g. Meter gives "m", where GetDisplayName gives "Meter (m)".
        /// </summary>
        public static string GetUnitAbbreviation(this LengthUnitOfMeasure value)
        {
            switch (value)
            {
                case LengthUnitOfMeasure.Foot :
                    return "ft";

                case LengthUnitOfMeasure.Meter:
                    return "m";

                default:
                    return "None";
            }
        }
    }
}

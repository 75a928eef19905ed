/*
 * Maps a GCType to the ready-contact wiring it implies and to a short label for display.
 */
using Belrador.Common.Enums;

namespace Belrador.Common.Functions.Converters
{
    public static class GCTypeConverter
    {
        /// <summary>
        /// The 6890 and 7890 have a normally open ready contact; any other GC is taken as normally
        /// closed.
        /// </summary>
        public static ContactType ConvertToContactType(GCType value)
        {
            switch (value)
            {
                case GCType.GC6890:
                case GCType.GC7890:
                    // NormallyOpen shares its underlying value with Normal, so a caller comparing
                    // the result against Normal also matches.
                    return ContactType.NormallyOpen;

                default:
                    return ContactType.NormallyClosed;
            }
        }

        public static string ConvertToDisplayString(GCType value)
        {
            switch (value)
            {
                case GCType.GC6890:
                    return "6890";

                case GCType.GC7890:
                    return "7890";

                case GCType.Other:
                    return "Other";

                // Reached only by a value outside the three members, such as a cast integer like
                // 5, which shows as None.
                default:
                    return "None";
            }
        }
    }
}

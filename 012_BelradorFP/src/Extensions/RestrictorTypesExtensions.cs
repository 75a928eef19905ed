using BelradorFP.Enums;

namespace BelradorFP.Extensions
{
    /// <summary>
    /// Names and flow limits (cc/min) of the restrictors. The limits are not written anywhere in the
    /// station; these are the plainest values its comments imply: the worked examples use a
    /// restrictor with a minimum operating flow of 10 and a maximum flow of 100 (fill times
    /// 6000 / 10 and 6000 / 100, benchmark band 0.95 x 100 to 1.5 x 100), taken here for Coarse,
    /// and RestrictorFlow is taken one decade lower (1 to 10), so the two ranges meet.
    /// </summary>
    public static class RestrictorTypesExtensions
    {
        public static string GetDisplayName(this RestrictorTypes restrictor)
        {
            switch (restrictor)
            {
                case RestrictorTypes.None:
                    return "None";
                case RestrictorTypes.Coarse:
                    return "Coarse";
                case RestrictorTypes.RestrictorFlow:
                    return "Flow";
                default:
                    return "Error";
            }
        }

        /// <summary>
        /// Highest maximum flow a unit of this restrictor may show.
        /// </summary>
        public static double GetHiMaxFlow(this RestrictorTypes restrictor)
        {
            switch (restrictor)
            {
                case RestrictorTypes.Coarse:
                    return 100;
                case RestrictorTypes.RestrictorFlow:
                    return 10;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Lowest maximum flow a unit of this restrictor may show, so every unit reaches it. Equal to
        /// the high one while the spread between units is not known.
        /// </summary>
        public static double GetLowMaxFlow(this RestrictorTypes restrictor)
        {
            return restrictor.GetHiMaxFlow();
        }

        public static double GetMinimumOperatingFlow(this RestrictorTypes restrictor)
        {
            switch (restrictor)
            {
                case RestrictorTypes.Coarse:
                    return 10;
                case RestrictorTypes.RestrictorFlow:
                    return 1;
                default:
                    return 0;
            }
        }
    }
}

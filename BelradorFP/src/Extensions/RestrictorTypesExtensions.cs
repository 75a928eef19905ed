using BelradorFP.Enums;

namespace BelradorFP.Extensions
{
    /// <summary>
    /// Names and flow limits (cc/min) of the restrictors: Coarse operates from 10 to 100 cc/min,
    /// RestrictorFlow one decade lower (1 to 10), so the two ranges meet.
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
        /// Lowest maximum flow a unit of this restrictor may show, so every unit reaches it: the
        /// high one.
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

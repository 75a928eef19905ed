/*
 * Extension methods that turn a ballast kind into its volume in mL, its display text and whether
 * any ballast is attached. Unknown gives 0 mL and no ballast.
 */
using BelradorFP.Enums;

namespace BelradorFP.Extensions
{
    public static class BallastTypesExtensions
    {
        /// <summary>
        /// The bottles hold what their names say; Conventional holds 1000 mL, more than the 600 cc
        /// bottle (the evacuation time steps up above it), and DPA50SORB 50 mL.
        /// </summary>
        public static double GetVolumeML(this BallastTypes ballast)
        {
            switch (ballast)
            {
                case BallastTypes.Bottle_100cc:
                    return 100;
                case BallastTypes.Bottle_600cc:
                    return 600;
                case BallastTypes.Conventional:
                    return 1000;
                case BallastTypes.DPA50SORB:
                    return 50;
                // Unknown lands here, as does any undefined cast such as (BallastTypes)9, giving 0
                // mL.
                default:
                    return 0;
            }
        }

        public static string GetDisplayName(this BallastTypes ballast)
        {
            switch (ballast)
            {
                case BallastTypes.Unknown:
                    return "No Ballast";
                case BallastTypes.Bottle_100cc:
                    return "100 cc Bottle";
                case BallastTypes.Bottle_600cc:
                    return "600 cc Bottle";
                case BallastTypes.Conventional:
                    return "Conventional Ballast";
                case BallastTypes.DPA50SORB:
                    return "DPA50 Sorbent";
                // Reached only by values outside the enum, such as a bad cast.
                default:
                    return "Error";
            }
        }

        public static bool HasBallast(this BallastTypes ballast)
        {
            // True for every value but Unknown, including undefined ones such as (BallastTypes)7,
            // whose volume is 0.
            return ballast != BallastTypes.Unknown;
        }
    }
}

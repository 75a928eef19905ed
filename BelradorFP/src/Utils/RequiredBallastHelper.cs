using BelradorFP.Enums;

namespace BelradorFP.Utils
{
    public static class RequiredBallastHelper
    {
        /// <summary>
        /// Smallest ballast that takes at least a minute to fill at the flow (cc/min): the 100 cc
        /// bottle up to 100 cc/min, the 600 cc bottle up to 600, the conventional ballast above.
        /// Up to 10 cc/min (the lowest flow of the Coarse restrictor) none is needed.
        /// </summary>
        public static BallastTypes GetRequiredBallast(double flowRate)
        {
            if (flowRate <= 10)
            {
                return BallastTypes.Unknown;
            }

            if (flowRate <= 100)
            {
                return BallastTypes.Bottle_100cc;
            }

            if (flowRate <= 600)
            {
                return BallastTypes.Bottle_600cc;
            }

            return BallastTypes.Conventional;
        }
    }
}

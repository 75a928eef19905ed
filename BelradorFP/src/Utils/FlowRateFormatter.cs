using System;

namespace BelradorFP.Utils
{
    public static class FlowRateFormatter
    {
        /// <summary>
        /// Rounds a flow rate in cc/min to 2 decimals, the precision shown; with convertToLpm the
        /// rounded value is given in L/min.
        /// </summary>
        public static double Format(double value, bool convertToLpm = false)
        {
            var ccMin = Math.Round(value, 2);
            return convertToLpm ? Math.Round(ccMin / 1000, 5) : ccMin;
        }
    }
}

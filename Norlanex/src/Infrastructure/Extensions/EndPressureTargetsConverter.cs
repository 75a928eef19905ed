/*
 * Turns each EndPressureTargets value into the label users see, such as the "Unit Of Pressure"
 * line in a channel printout.
 */
using Norlanex.Infrastructure.Enums;
using System;

namespace Norlanex.Infrastructure.Extensions
{
    public static class EndPressureTargetsConverter
    {
        /// <summary>
        /// Convert an endpressuretargets into a string
        /// </summary>
        /// <param name="endPressureTarget"></param>
        /// <returns></returns>
        public static string GetDisplayName(this EndPressureTargets endPressureTarget)
        {
            switch (endPressureTarget)
            {
                case EndPressureTargets.Psia:
                    return "Psia";
                case EndPressureTargets.InHgBelowAtm:
                    return "inHg Below Atm.";
                // Any other value, including an undefined number cast to the enum, gets "None"
                // instead of throwing.
                default:
                    return "None";
            }
        }
    }
}

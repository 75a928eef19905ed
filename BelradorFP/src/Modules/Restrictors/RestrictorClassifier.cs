using System;
using System.Linq;
using BelradorFP.Enums;

namespace BelradorFP.Modules.Restrictors
{
    public static class RestrictorClassifier
    {
        /// <summary>
        /// The restrictor whose operating range holds the flow (cc/min), the one with the lowest
        /// maximum where ranges meet; None when no range holds it.
        /// </summary>
        public static RestrictorModel GetBestRestrictorForTargetFlowRate(double targetFlowRate)
        {
            var best = Enum.GetValues(typeof(RestrictorTypes)).Cast<RestrictorTypes>()
                .Where(q => q != RestrictorTypes.None)
                .Select(q => new RestrictorModel(q))
                .Where(q => targetFlowRate >= q.MinOperatingFlow && targetFlowRate <= q.MaxOperatingFlow)
                .OrderBy(q => q.MaxOperatingFlow)
                .FirstOrDefault();

            return best ?? new RestrictorModel(RestrictorTypes.None);
        }
    }
}

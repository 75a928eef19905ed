using BelradorFP.Enums;
using BelradorFP.Extensions;

namespace BelradorFP.Modules.Restrictors
{
    /// <summary>
    /// A restrictor with its name and operating range (cc/min). The maximum is the low maximum
    /// flow, the one every unit reaches.
    /// </summary>
    public sealed class RestrictorModel
    {
        public RestrictorModel(RestrictorTypes restrictor)
        {
            RestrictorValue = restrictor;
        }

        public RestrictorTypes RestrictorValue { get; }

        public string DisplayName => RestrictorValue.GetDisplayName();

        public double MinOperatingFlow => RestrictorValue.GetMinimumOperatingFlow();

        public double MaxOperatingFlow => RestrictorValue.GetLowMaxFlow();
    }
}

using System;
using Norlanex.Infrastructure.Enums;

namespace Norlanex.Infrastructure.Extensions
{
    /// <summary>
    /// Reads a TargetVacuumTypes value the way the channel configuration uses it.
    /// </summary>
    public static class TargetVacuumTypesExtensions
    {
        /// <summary>
        /// True when the vacuum comes from the user's inHg entry, which InHgBelowAtm is.
        /// </summary>
        public static bool IsCustom(this TargetVacuumTypes targetVacuum)
        {
            return targetVacuum == TargetVacuumTypes.InHgBelowAtm;
        }

        /// <summary>
        /// The fixed vacuum of a preset; no member has one, so callers check IsCustom first.
        /// </summary>
        public static double InchesHg(this TargetVacuumTypes targetVacuum)
        {
            throw new NotSupportedException($"{targetVacuum} has no fixed inHg value");
        }
    }
}

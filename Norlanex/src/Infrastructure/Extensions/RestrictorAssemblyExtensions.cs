/*
 * Gives each RestrictorAssembly value a display label and a volume in millilitres, with a fallback
 * for any value outside the three named cases.
 */
using Norlanex.Infrastructure.Enums;

namespace Norlanex.Infrastructure.Extensions
{
    public static class RestrictorAssemblyExtensions
    {
        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <param name="restrictorAssembly">The restrictor assembly.</param>
        public static string GetDisplayName(this RestrictorAssembly restrictorAssembly)
        {
            switch (restrictorAssembly)
            {
                case RestrictorAssembly.None: return "None";
                case RestrictorAssembly.Traditional: return "Traditional";
                case RestrictorAssembly.ToolLess: return "Tool-less";
                // Any unlisted enum value, such as an integer cast to the enum, is shown as
                // "Error" rather than throwing.
                default: return "Error";
            }
        }

        /// <summary>
        /// Gets the volume in ml.
        /// </summary>
        /// <param name="restrictorAssembly">The restrictor assembly.</param>
        public static double GetVolumeML(this RestrictorAssembly restrictorAssembly)
        {
            switch (restrictorAssembly)
            {
                // Only the tool-less assembly has a volume, 0.09 ml. None, Traditional and any
                // unlisted value all give zero.
                case RestrictorAssembly.None: return 0;
                case RestrictorAssembly.Traditional: return 0;
                case RestrictorAssembly.ToolLess: return 0.09;
                default: return 0;
            }
        }
    }
}

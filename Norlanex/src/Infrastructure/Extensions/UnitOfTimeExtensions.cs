using Norlanex.Infrastructure.Enums;

namespace Norlanex.Infrastructure.Extensions
{
    /// <summary>
    /// Extension property that will add a new method that will convert the unit of time to a string
    /// </summary>
    public static class UnitOfTimeExtensions
    {
        /// <summary>
        /// Extension method to convert UnitOfTime into a string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetDisplayName(this UnitOfTime value)
        {
            // Uses the enum member name as the display text, so renaming a UnitOfTime member
            // changes what users see.
            return value.ToString();
        }
    }
}

/*
 * Extension-method wrappers over the static range and boolean helpers in Functions.Logical, so a
 * value can be tested as item.IsBetweenInclusive(min, max). The one method with its own logic
 * checks whether a value lies within a tolerance band around the item, using a Range object.
 */
using Belrador.Common.Functions;
using Belrador.Common.Functions.Mathematics;

namespace Belrador.Common.Extensions.Logical
{
    public static class LogicalExtensions
    {
        public static bool IsBetweenInclusive<T>(this T item, T min, T max) => Belrador.Common.Functions.Logical.IsBetweenInclusive<T>(item, min, max);
        public static bool IsBetweenExclusive<T>(this T item, T min, T max) => Belrador.Common.Functions.Logical.IsBetweenExclusive<T>(item, min, max);

        public static bool IsOutsideInclusive<T>(this T item, T min, T max) => Belrador.Common.Functions.Logical.IsOutsideInclusive<T>(item, min, max);

        public static bool IsOutsideExclusive<T>(this T item, T min, T max) => Belrador.Common.Functions.Logical.IsOutsideExclusive<T>(item, min, max);

        public static bool Invert(this bool item) => Belrador.Common.Functions.Logical.Invert(item);

        /// <summary>
        /// This builds a band centred on item with a half-width of plusOrMinus. For an item of 10
        /// and a plusOrMinus of 0.5, the band runs from 9.5 to 10.5 and is then tested against
        /// value.
        /// </summary>
        public static bool IsValueWithinRange(this double item, double value, double plusOrMinus)
        {
            var range = new Range();
            range.SetMax(item + plusOrMinus);
            range.SetMin(item - plusOrMinus);

            return range.ContainsValue(value, true);
        }
    }
}

using System.Collections.Generic;

namespace Belrador.Common.Functions
{
    /// <summary>
    /// Range tests for any type Comparer&lt;T&gt;.Default can order. Inclusive means the bounds count
    /// as part of the set tested for.
    /// </summary>
    public static class Logical
    {
        public static bool IsBetweenInclusive<T>(T item, T min, T max) => Compare(item, min) >= 0 && Compare(item, max) <= 0;

        public static bool IsBetweenExclusive<T>(T item, T min, T max) => Compare(item, min) > 0 && Compare(item, max) < 0;

        /// <summary>
        /// True at or beyond either bound.
        /// </summary>
        public static bool IsOutsideInclusive<T>(T item, T min, T max) => !IsBetweenExclusive(item, min, max);

        /// <summary>
        /// True only strictly beyond either bound.
        /// </summary>
        public static bool IsOutsideExclusive<T>(T item, T min, T max) => !IsBetweenInclusive(item, min, max);

        public static bool Invert(bool item) => !item;

        private static int Compare<T>(T x, T y) => Comparer<T>.Default.Compare(x, y);
    }
}

using System;

namespace Belrador.Common.Functions.Mathematics
{
    /// <summary>
    /// A closed or open interval from Min to Max.
    /// </summary>
    public class Range<T> where T : IComparable<T>
    {
        public Range() { }

        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public T Min { get; private set; }

        public T Max { get; private set; }

        public void SetMin(T min) => Min = min;

        public void SetMax(T max) => Max = max;

        /// <summary>
        /// A range is valid when Min is not above Max.
        /// </summary>
        public bool IsValid() => Min.CompareTo(Max) <= 0;

        /// <summary>
        /// With inclusive, Min and Max themselves count as inside.
        /// </summary>
        public bool ContainsValue(T value, bool inclusive)
        {
            return inclusive
                ? Min.CompareTo(value) <= 0 && value.CompareTo(Max) <= 0
                : Min.CompareTo(value) < 0 && value.CompareTo(Max) < 0;
        }
    }
}

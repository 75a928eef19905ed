using System;

namespace Belrador.Common.Functions.Mathematics
{
    /// <summary>
    /// A double version of the Range class with overloads for convenience.
    /// </summary>
    public class Range : Range<double>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Range"/> class.
        /// </summary>
        public Range() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Range"/> class.
        /// </summary>
        public Range(double min, double max) : base(min, max) { }
    }
}

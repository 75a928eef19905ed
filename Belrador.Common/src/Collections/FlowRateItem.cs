/*
 * A reading that pairs a double value with the local time it was created.
 */
using System;

namespace Belrador.Common.Collections
{
    public class FlowRateItem
    {
        public FlowRateItem(double value)
        {
            Value = value;
            // DT is stamped at construction, not when the value was measured.
            DT = DateTime.Now;
        }


        public DateTime DT { get; private set; }
        public double Value { get; private set; }
    }
}

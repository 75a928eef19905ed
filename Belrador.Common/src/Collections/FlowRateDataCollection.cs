/*
 * A FixedConcurrentQueue of FlowRateData records, constructed with a size of 255.
 */
using System.Collections.Concurrent;

namespace Belrador.Common.Collections
{
    public class FlowRateDataCollection : FixedConcurrentQueue<FlowRateData>
    {
        public FlowRateDataCollection() : base(255)
        {
        }
    }
}

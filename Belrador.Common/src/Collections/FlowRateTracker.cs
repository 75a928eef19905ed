using System.Collections.Concurrent;
using System.Linq;

namespace Belrador.Common.Collections
{
    /// <summary>
    /// Each enqueued reading recomputes a flow rate over the whole window, and FlowRate averages
    /// the last size of those rates.
    /// </summary>
    public class FlowRateTracker : FixedConcurrentQueue<FlowRateItem>
    {
        private double _CanisterVolume;
        private FixedConcurrentQueue<double> _FlowRates;
        private double _Atmosphere;
        public FlowRateTracker(int size, double canisterVolume, double atmosphere = 14.7) : base(size) 
        {
            _CanisterVolume = canisterVolume;
            _FlowRates = new FixedConcurrentQueue<double>(size);
            _Atmosphere = atmosphere;
        }

        public double FlowRate
        {
            get
            {
                // Average throws on an empty queue, so read FlowRate only after at least two
                // readings with different times have been enqueued.
                return _FlowRates.Average();
            }
        }

        public override void Enqueue(FlowRateItem obj)
        {
            base.Enqueue(obj);
            // Must follow base.Enqueue so First and Last already include the new reading.
            CalculateFlowRate();
        }

        private void CalculateFlowRate()
        {
            // Pressure rise across the window, e.g. 14.7 to 29.4 gives 14.7.
            double q = this.Last().Value - this.First().Value;
            // With a single reading First and Last are the same item, so t is 0 and no rate
            // can be computed; nothing is recorded then.
            double t = this.Last().DT.Subtract(this.First().DT).TotalSeconds;
            if (t == 0)
                return;


            //q = PSIA*(V/14.7)
            //flowrate = q*canistervolume*60/t
            double flowRate = q / _Atmosphere * _CanisterVolume * (60.0 / t);
            // Example: q 14.7, atmosphere 14.7, volume 6, t 30 s gives 14.7/14.7*6*2 = 12 per
            // minute.
            _FlowRates.Enqueue(flowRate);
        }
    }
}

/*
 * Holds a fixed-size concurrent queue of pressure readings and judges whether they are stable. A
 * reading counts as off when it differs from the first queued reading by more than variance, and
 * the series is stable when off readings are less than the fraction percentage.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Belrador.Common.Collections
{
    /// <summary>
    /// Designed for stability checking for pressure is a thread safe queue
    /// </summary>
    public class PressureTracker : FixedConcurrentQueue<double>
    {
        public PressureTracker(int size) : base(size)
        {
        }

        public virtual bool IsStable(double variance, double percentage)
        {
            // An empty queue is never reported stable.
            if(!this.Any()) { return false; };

            // Every reading is compared with this first element, not with its neighbour.
            double start = this.First();
            double counter = 0.0;

            foreach(var value in this)
            {
                if (Math.Abs(value - start) > variance)
                {
                    counter++;
                }
                
            }

            // Percentage is a fraction in 0 to 1: with 10 readings and 2 off, 0.2 < 0.25 gives
            // true.
            if((counter / this.Count) < percentage)
            {
                return true;
            }

            return false;
        }
    }
}

/*
 * Merges several ISafetyTrips sources into one new SafetyTrips with the given name by passing each
 * source, in enumeration order, to AddListeners. A null or empty collection throws
 * ArgumentException before anything is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models;

namespace Belrador.SL2.Factories
{
    public static class ISafetyTripsFactory
    {
        public static ISafetyTrips AggregateSafetyTrips(string name, IEnumerable<ISafetyTrips> safetyTrips)
        {
            if (safetyTrips == null || !safetyTrips.Any())
            {
                throw new ArgumentException("safety trips collection cannot be null or empty", "safetyTrips");
            }

            var accumulatedSafetyTrips = new SafetyTrips(name);

            foreach (var safetyTrip in safetyTrips)
            {
                accumulatedSafetyTrips.AddListeners(safetyTrip);
            }

            return accumulatedSafetyTrips;
        }
    }
}

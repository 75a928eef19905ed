/*
 * A process-wide singleton that hands out Guids from a pool of pre-generated values. The
 * dictionary maps each Guid to whether it has been handed out. GetNextUniqueGuid takes an unused
 * entry under a lock and marks it used. When none is left, a further 500 are added and the lookup
 * is retried. Used entries are never removed, so the pool grows by 500 each time it runs out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Belrador.Common.Modules.Navigation.Utils
{
    public sealed class GlobalGuidPool
    {
        // Fields
        readonly Dictionary<Guid, bool> _IsGuidUsedByGuid = new Dictionary<Guid, bool>();
        /// <summary>
        /// Serializes GetNextUniqueGuid. The initial fill runs in the constructor during static
        /// initialization, outside this lock.
        /// </summary>
        readonly object _Lock = new object();
        const int GUID_POOL_COUNT = 500;

        // Properties
        public static GlobalGuidPool Instance { get; }

        // Static members
        static GlobalGuidPool()
        {
            Instance = new GlobalGuidPool();
        }

        // Constructor
        GlobalGuidPool()
        {
            PopulateGuidPoolDictionary();
        }

        // Methods
        public Guid GetNextUniqueGuid()
        {
            lock (_Lock)
            {
                return GetFirstUnusedGuid();
            }
        }

        void AddUniqueGuidToDictionary()
        {
            var uniqueGuid = Guid.NewGuid();

            try
            {
                // Add throws ArgumentException on a duplicate key. The catch then retries with a
                // fresh Guid, so the pool always gains exactly one new entry per call.
                _IsGuidUsedByGuid.Add(uniqueGuid, false);
            }
            catch (ArgumentException)
            {
                AddUniqueGuidToDictionary();
            }
        }

        Guid GetFirstUnusedGuid()
        {
            try
            {
                // First throws when no entry is unused. The catch below treats that as exhaustion,
                // refills, and recurses.
                var uniqueGuid = _IsGuidUsedByGuid.First(q => q.Value == false).Key;
                _IsGuidUsedByGuid[uniqueGuid] = true;
                return uniqueGuid;
            }
            catch
            {
                PopulateGuidPoolDictionary();
                return GetFirstUnusedGuid();
            }
        }

        void PopulateGuidPoolDictionary()
        {
            var watch = new Stopwatch();
            watch.Start();

            for (int i = 0; i < GUID_POOL_COUNT; i++)
            {
                AddUniqueGuidToDictionary();
            }

            watch.Stop();
        }
    }
}

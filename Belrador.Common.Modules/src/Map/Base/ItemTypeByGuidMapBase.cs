/*
 * Assigns each key a Guid in two phases: derived classes register keys with AddMapItem, then call
 * LockMap, which freezes the key list as the read-only Map and draws one Guid per key from
 * GlobalGuidPool into a pair of mirrored dictionaries. After locking, lookups run both ways
 * through the indexers, ContainsKey and the GetAllValuesExcept overloads. Before LockMap the
 * dictionaries are empty, so both indexers throw ArgumentException, and Map is still null.
 */
using Belrador.Common.Modules.Navigation.Utils;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Belrador.Common.Modules.Map.Base
{
    public abstract class ItemTypeByGuidMapBase<TKey> : IEnumerable<TKey>
    {
        private bool _Locked = false;
        private Dictionary<TKey, Guid> _GuidByTKey = new Dictionary<TKey, Guid>();
        private Dictionary<Guid, TKey> _TKeyByGuid = new Dictionary<Guid, TKey>();
        /// <summary>
        /// Keys in registration order; AddMapItem skips duplicates, which keeps the dictionary Add
        /// calls in SetDictionaries from throwing on a repeated key.
        /// </summary>
        private List<TKey> _Map = new List<TKey>();

        public ItemTypeByGuidMapBase()
        { }

        public ReadOnlyCollection<TKey> Map { get; private set; }

        public IEnumerable<Guid> Values => _GuidByTKey?.Values.AsEnumerable()
            ?? new List<Guid>().AsEnumerable();

        public TKey this[Guid key]
        {
            get
            {
                if (_TKeyByGuid.ContainsKey(key))
                {
                    return _TKeyByGuid[key];
                }
                else
                {
                    throw new ArgumentException(string.Format("Key {0} was not found in the look up dictionary, did you add this key to the map?",
                        key.ToString()));
                }
            }
        }

        public Guid this[TKey key]
        {
            get
            {
                if (_GuidByTKey.ContainsKey(key))
                {
                    return _GuidByTKey[key];
                }
                else
                {
                    throw new ArgumentException(string.Format("Key {0} was not found in the look up dictionary, did you add this key to the map?",
                        key.ToString()));
                }
            }
        }

        public bool ContainsKey(TKey key)
        {
            return _GuidByTKey.ContainsKey(key);
        }

        public bool ContainsKey(Guid key)
        {
            return _TKeyByGuid.ContainsKey(key);
        }

        /// <summary>
        /// Throws ArgumentException through the indexer when omitKey is unmapped, before any
        /// filtering happens.
        /// </summary>
        public IEnumerable<Guid> GetAllValuesExcept(TKey omitKey)
        {
            var guid = this[omitKey];

            return GetAllValuesExcept(guid);
        }

        public IEnumerable<Guid> GetValueAsIEnumerable(TKey key)
        {
            return new List<Guid>() { this[key] }.AsEnumerable();
        }

        /// <summary>
        /// Filtering is deferred until enumeration, and an omitValue that is not mapped simply
        /// yields every Guid.
        /// </summary>
        public IEnumerable<Guid> GetAllValuesExcept(Guid omitValue)
        {
            return Values.Where(q => q != omitValue);
        }

        public IEnumerator<TKey> GetEnumerator()
        {
            return this.Map.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Map.GetEnumerator();
        }

        protected void AddMapItem(TKey key)
        {
            // Once locked, registrations are silently dropped, so the key list can no longer get
            // ahead of the Guid dictionaries.
            if (_Locked) { return; }

            if (_Map.Contains(key)) { return; }
            _Map.Add(key);
        }

        protected void LockMap()
        {
            if (_Locked) { return; }

            // SetMap runs first so an empty key list throws before any Guid is drawn; _Locked then
            // stays false, the dictionaries stay empty, and LockMap can be called again.
            SetMap();
            SetDictionaries();

            _Locked = true;
        }

        private void SetDictionaries()
        {
            // Two passes: the first gives each key its own Guid, the second inverts that pairing
            // so both directions hold the same pairs.
            _Map.ForEach(q => _GuidByTKey.Add(q, GlobalGuidPool.Instance.GetNextUniqueGuid()));
            _Map.ForEach(q => _TKeyByGuid.Add(_GuidByTKey[q], q));
        }

        private void SetMap()
        {
            if (!_Map.Any())
            {
                throw new Exception("ItemTypeByGuidMap cannot be empty");
            }

            Map = _Map.AsReadOnly();
        }
    }
}

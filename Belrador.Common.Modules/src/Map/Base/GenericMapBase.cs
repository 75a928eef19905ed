using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Belrador.Common.Modules.Map.Base
{
    /// <summary>
    /// Two-way map from key to item and back; the reverse side keeps the first key added for an
    /// item.
    /// </summary>
    public abstract class GenericMapBase<TKey, TMapItem> : IEnumerable<TMapItem>, IDisposable
    {
        #region IDisposable Support
        private bool disposedValue = false;

        protected Dictionary<TKey, TMapItem> Dictionary { get; } = new Dictionary<TKey, TMapItem>();
        protected Dictionary<TMapItem, TKey> ReverseLookUpDictionary { get; } = new Dictionary<TMapItem, TKey>();

        public GenericMapBase()
        { }

        /// <summary>
        /// The dictionaries are created with the object and never set to null, so the fallbacks are
        /// not reached in normal use.
        /// </summary>
        public IEnumerable<TKey> Keys => Dictionary?.Keys.AsEnumerable() ?? new List<TKey>().AsEnumerable();

        /// <summary>
        /// Reverse lookup on a given value, returns key if it exists, otherwise throws <see cref="ArgumentException"/>.
        /// </summary>
        /// <param name="value">TMapItem stored in the reverse look up dictionary and should have
        /// previously been defined and initialized on <see cref="AddMapItem(TKey, TMapItem)"></see></param>
        /// <returns></returns>
        public TKey ReverseLookUp(TMapItem value)
        {
            if (ReverseLookUpDictionary.ContainsKey(value))
            {
                return ReverseLookUpDictionary[value];
            }
            else
            {
                // Asking for an unmapped value throws instead of returning a default.
                throw new ArgumentException(string.Format("Value '{0}' was not found in the reverse look up dictionary, does the map have this value?",
                    value.ToString()));
            }
        }

        public IEnumerable<TMapItem> Values => Dictionary?.Values.AsEnumerable() ?? new List<TMapItem>().AsEnumerable();

        /// <summary>
        /// Returns null rather than throwing when the item exists but is not of type T.
        /// </summary>
        public T GetMapItem<T>(TKey key) where T : class
        {
            if (ContainsKey(key)) { return this[key] as T; }
            throw new InvalidOperationException($"The key {key?.ToString()} does not exist in this map or is not yet mapped");
        }

        /// <summary>
        /// Returns the first item of type T in dictionary order when several match.
        /// </summary>
        public T GetMapItem<T>() where T : class
        {
            if (Values.Any(q => q is T))
            {
                return Values.First(q => q is T) as T;
            }
            throw new InvalidOperationException($"The type {typeof(T).Name} does not exist in this map or is not yet mapped");
        }

        /// <summary>
        /// This property is used to look up the item mapped to <paramref name="key"/>
        /// </summary>
        /// <param name="key">The inputted key to be looked up in the dictionary</param>
        /// <returns>Returns <see cref="TMapItem"/> if exists in the look up dictionary, otherwise
        /// throws <see cref="ArgumentException"/></returns>
        public TMapItem this[TKey key]
        {
            get
            {
                if (Dictionary.ContainsKey(key))
                {
                    return Dictionary[key];
                }
                else
                {
                    throw new ArgumentException(string.Format("Key '{0}' was not found in the look up dictionary, does the map have this key?",
                        key.ToString()));
                }
            }
        }

        public bool ContainsKey(TKey key)
        {
            return Dictionary.ContainsKey(key);
        }

        public IEnumerator<TMapItem> GetEnumerator()
        {
            return Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Values.GetEnumerator();
        }

        /// <summary>
        /// Duplicate keys throw; a repeated item is accepted, but ReverseLookUp keeps giving the
        /// key it was first added under.
        /// </summary>
        protected virtual void AddMapItem(TKey key, TMapItem value)
        {
            if (ContainsKey(key))
            {
                throw new ArgumentException($"The key {key.ToString()} is already mapped");
            }

            Dictionary.Add(key, value);

            if (!ReverseLookUpDictionary.ContainsKey(value))
            {
                ReverseLookUpDictionary.Add(value, key);
            }
        }

        // This code added to correctly implement the disposable pattern.
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Dispose of managed state 
                    Dictionary?.Clear();
                    ReverseLookUpDictionary?.Clear();
                }

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose (bool disposing) above.
            Dispose(true);
        }
        #endregion
    }
}

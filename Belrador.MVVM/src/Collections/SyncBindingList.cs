/*
 * Wraps List<T> so that each mutating call, each lookup and each snapshot runs under one private
 * lock. WPF bindings take the same lock once the list is registered for cross-thread collection
 * synchronization. Every locked member first registers the list with WPF on its first use, then
 * does its work inside lock(_Lock). The query helpers copy the list under the lock through ToList
 * and run LINQ on that copy, so predicates execute outside the lock and never see later changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Belrador.MVVM.Collections
{
    public class SyncBindingList<T> : List<T>
    {
        /// <summary>
        /// The one lock shared by all members here and handed to WPF, so UI reads of the list and
        /// writes from other threads exclude each other.
        /// </summary>
        readonly object _Lock = new object();

        /// <summary>
        /// Once true, later calls skip the dispatcher round trip.
        /// </summary>
        private bool _CollectionSynchronizationEnabled;

        /// <summary>
        /// These members hide, rather than override, the List&lt;T&gt; methods, so the lock and
        /// registration apply only to calls made through a SyncBindingList&lt;T&gt; reference.
        /// </summary>
        public void Add(T item)
        {
            EnableCollectionSynchronizationIfNeeded();

            lock (_Lock)
            {
                base.Add(item);
            }
        }

        public void AddRange(IEnumerable<T> collection)
        {
            EnableCollectionSynchronizationIfNeeded();

            lock (_Lock)
            {
                base.AddRange(collection);
            }
        }

        public void Clear()
        {
            EnableCollectionSynchronizationIfNeeded();

            lock (_Lock)
            {
                base.Clear();
            }
        }

        public bool Remove(T item)
        {
            EnableCollectionSynchronizationIfNeeded();

            lock (_Lock)
            {
                return base.Remove(item);
            }
        }

        public void RemoveAt(int index)
        {
            EnableCollectionSynchronizationIfNeeded();

            lock (_Lock)
            {
                base.RemoveAt(index);
            }
        }

        public void Insert(int index, T item)
        {
            EnableCollectionSynchronizationIfNeeded();

            lock (_Lock)
            {
                base.Insert(index, item);
            }
        }

        public void InsertRange(int index, IEnumerable<T> collection)
        {
            EnableCollectionSynchronizationIfNeeded();

            lock (_Lock)
            {
                base.InsertRange(index, collection);
            }
        }

        public void RemoveRange(int index, int count)
        {
            EnableCollectionSynchronizationIfNeeded();

            lock (_Lock)
            {
                base.RemoveRange(index, count);
            }
        }

        public int RemoveAll(Predicate<T> match)
        {
            EnableCollectionSynchronizationIfNeeded();

            lock (_Lock)
            {
                return base.RemoveAll(match);
            }
        }

        public void CopyTo(T[] array, int index)
        {
            EnableCollectionSynchronizationIfNeeded();

            lock (_Lock)
            {
                base.CopyTo(array, index);
            }
        }

        /// <summary>
        /// Returns a new list copied under the lock; callers can enumerate it freely while other
        /// threads keep changing this one.
        /// </summary>
        public List<T> ToList()
        {
            EnableCollectionSynchronizationIfNeeded();

            lock (_Lock)
            {
                return new List<T>(this);
            }
        }

        /// <summary>
        /// The helpers below work on a ToList snapshot, so each call copies the whole list; First
        /// throws on an empty list or no match, and FirstOrDefault returns default(T) instead.
        /// </summary>
        public bool Any()
        {
            return ToList().Any();
        }

        public T First(Func<T, bool> predicate)
        {
            return ToList().First(predicate);
        }

        public T First()
        {
            return ToList().First();
        }

        public T FirstOrDefault(Func<T, bool> predicate)
        {
            return ToList().FirstOrDefault(predicate);
        }

        public T FirstOrDefault()
        {
            return ToList().FirstOrDefault();
        }

        public bool All(Func<T, bool> predicate)
        {
            return ToList().All(predicate);
        }

        /// <summary>
        /// The returned sequence is lazy but bound to the snapshot, so items added after this call
        /// never appear in it.
        /// </summary>
        public IEnumerable<T> Where(Func<T, bool> predicate)
        {
            return ToList().Where(predicate);
        }

        public bool Contains(T item)
        {
            EnableCollectionSynchronizationIfNeeded();

            lock (_Lock)
            {
                return base.Contains(item);
            }
        }

        private void EnableCollectionSynchronizationIfNeeded()
        {
            if (_CollectionSynchronizationEnabled)
            {
                return;
            }

            // Set before registering, so later calls return at once even while the registration is
            // still running on the UI thread.
            _CollectionSynchronizationEnabled = true;
            
            // Invoke blocks until the UI thread has run the registration, which WPF expects to
            // happen on that thread; this needs Application.Current to exist.
            Application.Current.Dispatcher.Invoke(() => BindingOperations.EnableCollectionSynchronization(this, _Lock));
        }
    }
}

/*
 * Lets ObservableCollection<T> be changed from worker threads while WPF views are bound to it.
 * Each wrapped member first registers the collection and its private lock with the WPF binding
 * engine on the UI thread, then runs the base operation inside that lock, so binding reads wait
 * for writers. Query helpers read a snapshot copied under the lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Belrador.MVVM.Collections
{
    public class SyncBindingObservableCollection<T> : ObservableCollection<T>
    {
        #region -- Private Members ------------------------------------
        private bool _CollectionSynchronizationEnabled;
        /// <summary>
        /// Once synchronization is registered, WPF binding locks on this same object when it reads
        /// the collection.
        /// </summary>
        private readonly object _Lock = new object();
        #endregion -- Private Members ------------------------------------


        #region -- Constructor ------------------------------------

        public SyncBindingObservableCollection()
        {
        }


        /// <summary>
        /// The base constructor copies these items without the lock; registration waits for the
        /// first wrapped call.
        /// </summary>
        public SyncBindingObservableCollection(IEnumerable<T> list) : base(list)
        {
        }


        public SyncBindingObservableCollection(List<T> list) : base(list)
        {
        }


        #endregion -- Constructor ------------------------------------




        /// <summary>
        /// Members are hidden with new, not overridden, so calls made through an
        /// ObservableCollection&lt;T&gt;, Collection&lt;T&gt; or interface reference reach the base
        /// code directly and take no lock.
        /// </summary>
        public new void CopyTo(T[] array, int index)
        {
            EnableCollectionSynchronizationIfNeeded();
            lock (_Lock)
            {
                base.CopyTo(array, index);
            }
        }


        public List<T> ToList()
        {
            EnableCollectionSynchronizationIfNeeded();
            lock (_Lock)
            {
                return new List<T>(this);
            }
        }


        /// <summary>
        /// Helpers like this query the ToList snapshot, so predicates run outside the lock and miss
        /// later changes. As instance methods, they win over LINQ extensions of the same shape when
        /// called on this type.
        /// </summary>
        public bool Any()
        {
            return ToList().Any();
        }


        public T First(Func<T, bool> predicate)
        {
            return ToList().First(predicate);
        }


        /// <summary>
        /// Throws on an empty snapshot, as LINQ First does; FirstOrDefault returns default(T)
        /// instead.
        /// </summary>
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


        public IEnumerable<T> Where(Func<T, bool> predicate)
        {
            // The filter is lazy but reads only the snapshot, never the live collection.
            return ToList().Where(predicate);
        }


        public new bool Contains(T item)
        {
            EnableCollectionSynchronizationIfNeeded();
            lock (_Lock)
            {
                return base.Contains(item);
            }
        }


        public new void Move(int oldIndex, int newIndex)
        {
            EnableCollectionSynchronizationIfNeeded();
            lock (_Lock)
            {
                base.Move(oldIndex, newIndex);
            }
        }


        public new void Add(T item)
        {
            EnableCollectionSynchronizationIfNeeded();
            lock (_Lock)
            {
                base.Add(item);
            }
        }


        public new void Clear()
        {
            EnableCollectionSynchronizationIfNeeded();
            lock (_Lock)
            {
                base.Clear();
            }
        }


        public new bool Remove(T item)
        {
            EnableCollectionSynchronizationIfNeeded();
            lock (_Lock)
            {
                return base.Remove(item);
            }
        }


        public new void RemoveAt(int index)
        {
            EnableCollectionSynchronizationIfNeeded();
            lock (_Lock)
            {
                base.RemoveAt(index);
            }
        }


        public new void Insert(int index, T item)
        {
            EnableCollectionSynchronizationIfNeeded();
            lock (_Lock)
            {
                base.Insert(index, item);
            }
        }


        #region Error Fix
        /// <summary> Enables collection synchronization if it has not been enabled yet.
        /// <para/> If this is not enabled before in a list that is accessed accross threads
        /// a Fatal error will be thrown.</summary>
        private void EnableCollectionSynchronizationIfNeeded()
        {
            // Only the first call dispatches; later calls return here at once.
            if (_CollectionSynchronizationEnabled) return;
            // The flag is set before the dispatch, and Dispatcher.Invoke blocks the calling thread
            // until the UI thread has run the registration.
            _CollectionSynchronizationEnabled = true;
            // Since we are adding a binding here, this will need to run on the UI thread.
            Application.Current.Dispatcher.Invoke(
                () => { BindingOperations.EnableCollectionSynchronization(this, _Lock); });
        }
        #endregion
    }
}

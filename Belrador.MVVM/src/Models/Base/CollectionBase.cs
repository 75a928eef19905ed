/*
 * Observable collection that ignores null and duplicate items and re-raises every item's
 * PropertyChanged as its own CollectionItemPropertyChanged event. Its CollectionChanged handler
 * attaches to items listed as new and detaches from items listed as old, and Clear detaches from
 * all items first. Exceptions from Add and Clear are logged to a file instead of reaching the
 * caller. Dispose detaches the handler and clears the items.
 */
using System.ComponentModel;
using Belrador.Logging;
using Belrador.MVVM.Collections;
using System;
using System.Collections.Specialized;

namespace Belrador.MVVM.Models.Base
{
    /// <summary>
    /// Represents a base of all collections of the application
    /// </summary>
    [Serializable]
    public abstract class CollectionBase<T> : SyncBindingObservableCollection<T>
        where T : new()
    {
        /// <summary>
        /// File that exceptions caught in Add and Clear are written to.
        /// </summary>
        private const string ERROR_LOG_PATH = @"C:\ZennoNor\Data\ErrorLogs\CollectionBaseErrorLog.txt";

        private bool _Disposed;

        public CollectionBase()
        {
            CollectionChanged += CollectionBase_CollectionChanged;
        }

        public event PropertyChangedEventHandler CollectionItemPropertyChanged;

        /// <summary>
        /// Null is dropped silently and an item Contains already finds is skipped, so items added
        /// through this method are never duplicated.
        /// </summary>
        public void Add(T item)
        {
            if (item == null)
            {
                return;
            }

            try
            {
                if (!Contains(item))
                {
                    base.Add(item);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.WriteToFile(String.Format("Add: Collection Item Type is {0}", typeof(T).Name), ex, ERROR_LOG_PATH, true, false);
            }
        }

        /// <summary>
        /// Detaches from every item before clearing, because the CollectionChanged handler only
        /// detaches from items listed in OldItems.
        /// </summary>
        public void Clear()
        {
            UnsubscribeItemEvents();

            try
            {
                base.Clear();
            }
            catch (Exception ex)
            {
                ExceptionLogger.WriteToFile(String.Format("Clear: Collection Item Type is {0}", typeof(T).Name), ex, ERROR_LOG_PATH, true, false);
            }            
        }

        /// <summary>
        /// Items must implement INotifyPropertyChanged; the casts below throw InvalidCastException
        /// otherwise.
        /// </summary>
        private void CollectionBase_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (T oldItem in e.OldItems)
                {
                    ((INotifyPropertyChanged)oldItem).PropertyChanged -= Item_PropertyChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (T newItem in e.NewItems)
                {
                    ((INotifyPropertyChanged)newItem).PropertyChanged += Item_PropertyChanged;
                }
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseCollectionItemPropertyChanged(sender, e);
        }

        private void RaiseCollectionItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (CollectionItemPropertyChanged != null)
            {
                CollectionItemPropertyChanged(sender, e);
            }
        }

        private void UnsubscribeItemEvents()
        {
            // Iterates a copy so the collection may change meanwhile.
            foreach (T item in ToList())
            {
                ((INotifyPropertyChanged)item).PropertyChanged -= Item_PropertyChanged;
            }
        }

        #region IDisposable Implementation
        ~CollectionBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The handler is detached before Clear, so the clearing notification no longer runs it;
        /// the finalizer path only marks the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            if (disposing)
            {
                CollectionChanged -= CollectionBase_CollectionChanged;

                Clear();
            }

            _Disposed = true;
        }
        #endregion
    }
}

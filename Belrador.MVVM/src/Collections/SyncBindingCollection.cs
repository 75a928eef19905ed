using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

namespace Belrador.MVVM.Collections
{
    /// <summary> This is a collection which is meant to handle cross threaded collection
    /// modifications in a bound environment. It leverages application dispatcher
    /// to send a lock object to the UIThread allowing it to manage these behaviors
    /// where changes on outside threads would throw a fatal error in a bound 
    /// environment. </summary>
    public class SyncBindingCollection<T> : Collection<T>
    {
        #region -- Private Members ------------------------------------
        /// <summary>
        /// This object is the lock registered with WPF, so the binding engine and these overrides
        /// exclude each other.
        /// </summary>
        private bool _CollectionSynchronizationEnabled;
        private readonly object _Lock = new object();
        #endregion -- Private Members ------------------------------------


        #region -- Constructor ------------------------------------
        public SyncBindingCollection()
        {

        }
        #endregion -- Constructor ------------------------------------


        #region -- Overrides ------------------------------------
        /// <summary>
        /// Collection&lt;T&gt; routes Add, Insert, Remove, Clear and the indexer setter through
        /// these protected hooks. Every change, from any reference type, therefore passes through
        /// the lock.
        /// </summary>
        protected override void ClearItems()
        {
            EnableCollectionSynchronizationIfNeeded();
            lock (_Lock)
            {
                base.ClearItems();
            }
        }


        protected override void InsertItem(int index, T item)
        {
            EnableCollectionSynchronizationIfNeeded();
            lock (_Lock)
            {
                base.InsertItem(index, item);
            }
        }


        protected override void RemoveItem(int index)
        {
            EnableCollectionSynchronizationIfNeeded();
            lock (_Lock)
            {
                base.RemoveItem(index);
            }
        }

        /// <summary>
        /// This runs for the indexer setter, which replaces the item in place.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            EnableCollectionSynchronizationIfNeeded();
            lock (_Lock)
            {
                base.SetItem(index, item);
            }
        }

        /// <summary> Enables collection synchronization if it has not been enabled yet.
        /// <para/> If this is not enabled before in a list that is accessed accross threads
        /// a Fatal error will be thrown.</summary>
        private void EnableCollectionSynchronizationIfNeeded()
        {
            // Registration happens once per instance. It is marshalled to the UI thread because
            // EnableCollectionSynchronization has to be called there.
            if (_CollectionSynchronizationEnabled) return;
            _CollectionSynchronizationEnabled = true;
            // Since we are adding a binding here, this will need to run on the UI thread.
            Application.Current.Dispatcher.Invoke(
                () => { BindingOperations.EnableCollectionSynchronization(this, _Lock); });
        }
        #endregion -- Overrides ------------------------------------
    }
}

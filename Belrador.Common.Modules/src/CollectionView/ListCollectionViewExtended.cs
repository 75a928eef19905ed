/*
 * Lets a WPF ListCollectionView follow its source list through a weak event instead of a strong
 * handler, so the source does not keep the view alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Data;

namespace Belrador.Common.Modules.CollectionView
{
    public class ListCollectionViewExtended : ListCollectionView, IWeakEventListener
    {
        #region Constructors

        public ListCollectionViewExtended(IList list) : base(list)
        {
            INotifyCollectionChanged observable = list as INotifyCollectionChanged;
            // The base constructor hooks CollectionChanged directly; that handler is swapped for a
            // CollectionChangedEventManager registration that calls ReceiveWeakEvent.
            if (observable != null)
            {
                (observable as INotifyCollectionChanged).CollectionChanged -= OnCollectionChanged;
                CollectionChangedEventManager.AddListener(observable, this);
            }
        }

        #endregion Constructors

        #region Public Methods

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            NotifyCollectionChangedEventArgs args = e as NotifyCollectionChangedEventArgs;
            if (args == null)
                return false;

            OnCollectionChanged(sender, args);
            return true;
        }

        #endregion Public Methods
    }
}

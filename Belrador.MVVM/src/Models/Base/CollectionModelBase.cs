/*
 * Base model that owns one CollectionBase collection plus WPF's default view over it. Subclasses
 * can clone through InternalDeepClone, which builds a new instance and fills it with ShallowClone
 * copies of each item. InternalShallowClone instead shares the collection. Dispose clears and
 * disposes the collection.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using Prism.Mvvm;

namespace Belrador.MVVM.Models.Base
{
    /// <summary>
    /// Represents a base of all models of the application
    /// </summary>
    [Serializable]
    public abstract class CollectionModelBase<TCollection, TItem> : BindableBase
        where TCollection : CollectionBase<TItem>, new()
        where TItem : CollectionItemBase, new()
    {
        private bool _Disposed;

        public TCollection Collection { get; private set; } = new TCollection();

        public CollectionModelBase()
        {
            Collection = new TCollection();

            // GetDefaultView returns the view WPF uses when Collection itself is bound, so sorting
            // or filtering set here shows in those bindings.
            CollectionView = CollectionViewSource.GetDefaultView(Collection);
        }

        public ICollectionView CollectionView { get; }

        protected CollectionModelBase<TCollection, TItem> InternalDeepClone()
        {
            // Needs a public parameterless constructor on the runtime type; dynamic reaches the
            // clone's Collection without knowing that type.
            var clone = Activator.CreateInstance(base.GetType());

            foreach (TItem collectionItem in new ReadOnlyObservableCollection<TItem>(Collection))
            {
                ((dynamic)clone).Collection.Add((TItem)collectionItem.ShallowClone());
            }

            return (dynamic)clone;
        }

        protected CollectionModelBase<TCollection, TItem> InternalShallowClone()
        {
            // The copy shares Collection and CollectionView with its source.
            return (CollectionModelBase<TCollection, TItem>)base.MemberwiseClone();
        }

        #region IDisposable Implementation
        ~CollectionModelBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            if (disposing)
            {
                Collection.Clear();
                Collection.Dispose();
            }

            _Disposed = true;
        }
        #endregion
    }
}

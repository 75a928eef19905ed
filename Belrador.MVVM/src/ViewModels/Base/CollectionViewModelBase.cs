using System.Collections.Specialized;
using System.ComponentModel;
using Belrador.MVVM.Models.Base;

namespace Belrador.MVVM.ViewModels.Base
{
    /// <summary>
    /// File view model over a collection model: derived types are told when the model, its collection or one of the
    /// collection's items changes, whichever model a load puts in place.
    /// </summary>
    /// <typeparam name="TModel">Collection model loaded and saved as a file.</typeparam>
    /// <typeparam name="TCollection">Collection the model holds.</typeparam>
    /// <typeparam name="TItem">Item of the collection.</typeparam>
    public abstract class CollectionViewModelBase<TModel, TCollection, TItem> : IOViewModelBase<TModel>
        where TModel : CollectionModelBase<TCollection, TItem>, new()
        where TCollection : CollectionBase<TItem>, new()
        where TItem : CollectionItemBase, new()
    {
        private TModel _Model;

        public CollectionViewModelBase()
        {
            Model = new TModel();
        }

        public TCollection Collection
        {
            get { return _Model?.Collection; }
        }

        /// <summary>
        /// Moves the change subscriptions from the old model to the new one.
        /// </summary>
        protected override TModel Model
        {
            get { return _Model; }
            set
            {
                if (ReferenceEquals(_Model, value))
                {
                    return;
                }

                Unsubscribe(_Model);
                _Model = value;
                Subscribe(_Model);
                RaisePropertyChanged(nameof(Collection));
            }
        }

        protected virtual void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        protected virtual void OnCollectionItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void Subscribe(TModel model)
        {
            if (model == null)
            {
                return;
            }

            model.PropertyChanged += OnModelPropertyChanged;
            model.Collection.CollectionChanged += OnCollectionChanged;
            model.Collection.CollectionItemPropertyChanged += OnCollectionItemPropertyChanged;
        }

        private void Unsubscribe(TModel model)
        {
            if (model == null)
            {
                return;
            }

            model.PropertyChanged -= OnModelPropertyChanged;
            model.Collection.CollectionChanged -= OnCollectionChanged;
            model.Collection.CollectionItemPropertyChanged -= OnCollectionItemPropertyChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Unsubscribe(_Model);
            }

            base.Dispose(disposing);
        }
    }
}

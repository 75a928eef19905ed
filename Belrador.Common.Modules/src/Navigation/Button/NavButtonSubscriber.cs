/*
 * Mirrors the selection state of the button whose UniqueId it was created with. IsSelected is
 * updated from NavButtonIsSelectedEvent and raises PropertyChanged, so bindings and group members
 * can react. The subscription is made in the constructor, and disposal clears the event aggregator
 * through SetEventAggregator(null).
 */
using Belrador.MVVM.Models.Base;
using Belrador.Common.Modules.Navigation.Item;
using Prism.Events;
using System;

namespace Belrador.Common.Modules.Navigation.Button {
    internal sealed class NavButtonSubscriber : EventAggregatorBindableBase, INavButton {
        #region Fields

        private bool _IsSelected;
        private bool _IsVisible;
        private bool _Disposed;

        #endregion Fields

        #region Constructors

        internal NavButtonSubscriber(IEventAggregator eventAggregator, Guid uniqueId) : base(eventAggregator) {
            UniqueId = uniqueId;
            SubscribeToNavButtonIsSelected();
        }

        #endregion Constructors

        #region Properties

        public bool IsSelected {
            get { return _IsSelected; }
            private set { SetProperty<bool>(ref _IsSelected, value, nameof(IsSelected)); }
        }

        public bool IsVisible {
            get { return _IsVisible; }
            private set { SetProperty<bool>(ref _IsVisible, value, nameof(IsVisible)); }
        }

        public Guid UniqueId { get; }

        #endregion Properties

        #region Methods

        private void OnNavButtonSelectedCallBack(NavButtonIsSelectedEventArgs e) {
            // Every button publishes on the same event type, so this Guid comparison is what ties
            // the mirror to one button.
            if (e.Filter != UniqueId)
                return;

            IsSelected = e.Value;
        }

        /// <summary>
        /// With no aggregator, no subscription is made and IsSelected keeps its initial false.
        /// </summary>
        private void SubscribeToNavButtonIsSelected() {
            EventAggregator?.GetEvent<NavButtonIsSelectedEvent>().Subscribe(OnNavButtonSelectedCallBack);
        }

        #endregion Methods

        #region IDisposable - Dispose

        ~NavButtonSubscriber() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            if (_Disposed)
                return;

            // The disposing flag is not consulted, so explicit disposal and the finalizer both
            // drop the aggregator.
            SetEventAggregator(null);
            _Disposed = true;
        }

        #endregion IDisposable - Dispose
    }
}

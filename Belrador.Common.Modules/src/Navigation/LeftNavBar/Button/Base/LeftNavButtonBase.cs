namespace Belrador.Common.Modules.Navigation.LeftNavBar.Button.Base {
    using Belrador.Common.Modules.Navigation.Button;
    using Belrador.Common.Modules.Navigation.Button.Base;
    using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
    using Prism.Events;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Base class definition for a LeftNavigationButton.
    /// Supports navigation and the ability to toggle if <param name="CanToggle"/> is set to true.
    /// If <param name="CanToggle"/> is set to false, the toggle buttons will remain the selected 'button' and not swap out on navigation.
    /// They will only become unselected if another button in the same group has already been selected.
    /// NOTE: They will become selected if no other 'button' is currently selected within the same group.
    /// </summary>
    public abstract class LeftNavButtonBase<TView> : LeftNavBarItemBase, INavButtonGroup, ILeftNavButton, ILeftNavButtonParameters<TView> {
        #region Fields

        /// <summary>
        /// Whole group as supplied, including this button; used to check whether any button in the
        /// group is selected.
        /// </summary>
        private IEnumerable<INavButton> _ButtonGroup;
        /// <summary>
        /// Group minus this button, materialized once so later event hookup and unhooking walk the
        /// same instances.
        /// </summary>
        private IEnumerable<INavButton> _ButtonGroupOmittingSelf;
        private bool _IsSelected;
        private NavButtonIsSelectedPublisher _IsSelectedPublisher;
        /// <summary>
        /// Remembers the last selection so a button that is hidden and shown again regains it;
        /// starts as the default flag.
        /// </summary>
        private bool _WasSelected;
        private bool _Disposed;

        #endregion Fields

        #region Constructors

        public LeftNavButtonBase(IEventAggregator eventAggregator, ILeftNavButtonParameters<TView> parameters) : base(eventAggregator, parameters) {
            _WasSelected = IsSelectedByDefault;
            // Broadcasts this button's selection keyed by its UniqueId so NavButtonSubscriber
            // proxies elsewhere can mirror it.
            _IsSelectedPublisher = new NavButtonIsSelectedPublisher(EventAggregator, UniqueId);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// If set to true, a selected button within the same group can be deselected <para/>
        /// If set to false, cannot deselect a selected button <para/>
        /// NOTE: Can only become deselected if another button within the same group becomes selected
        /// </summary>
        public bool CanToggle => Parameters.CanToggle;

        public Guid GroupId => Parameters.GroupId;

        public bool HasGroup => Parameters.HasGroup;

        public bool IsSelected {
            get { return _IsSelected; }
            set { SetIsSelected(value); }
        }

        /// <summary>
        /// If set to true, is the default selected item on navigation IF NO OTHER ITEMS are set to visible AND within the same group/>
        /// </summary>
        public bool IsSelectedByDefault => Parameters.IsSelectedByDefault;

        public TView NavigatesTo => Parameters.NavigatesTo;

        protected ILeftNavButtonParameters<TView> Parameters => base.Parameters as ILeftNavButtonParameters<TView>;

        #endregion Properties

        #region Methods

        public override void Refresh() {
            base.Refresh();
            // Re-broadcasts the current state even though it did not change, so proxies created
            // after the last change catch up.
            _IsSelectedPublisher.RaiseIsSelected(IsSelected);
            RaisePropertyChanged("IsSelected");
        }

        public void SetButtonGroup(IEnumerable<INavButton> buttonGroup) {
            // Throws on null; an empty group is accepted and simply means no other button can
            // deselect this one.
            _ButtonGroup = buttonGroup ?? throw new ArgumentNullException(nameof(buttonGroup), "button group cannot be null");
            _ButtonGroupOmittingSelf = _ButtonGroup.Where(q => q.UniqueId != UniqueId).ToList();
            // Calling this twice subscribes the new group without unsubscribing the old one.
            SubscribeToGroupButtonPropertyChanged();
        }

        private void DelayedCheckForNoButtonsSelected() {
            // The 200 ms delay lets other buttons in the group settle their own visibility and
            // selection before the fallback check runs; the continuation runs on a thread-pool
            // thread.
            Task.Delay(200).ContinueWith((_) => {
                SelectIfNoButtonsSelected();
            });
        }

        private void Deselect() {
            if (IsSelected) {
                IsSelected = false;
            }
        }

        /// <summary>
        /// Returns true to block deselection. Already unselected blocks it; a hidden button may
        /// always be deselected; a non-toggle grouped button stays selected until another group
        /// member is selected.
        /// </summary>
        private bool GetCannotDeselect() {
            if (!IsSelected)
                return true;

            if (!IsVisible)
                return false;

            if (!CanToggle && HasGroup) {
                bool otherItemIsSelected = _ButtonGroupOmittingSelf.Any(q => q.IsSelected);
                if (!otherItemIsSelected)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Any other group member becoming selected deselects this one, subject to
        /// GetCannotDeselect; reacts to every property change, not only IsSelected.
        /// </summary>
        private void GroupButton_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            var navButton = sender as INavButton;
            if (navButton.IsSelected) {
                IsSelected = false;
            }
        }

        protected override void OnIsVisibleChanged() {
            UpdateIsSelectedOnIsVisibleChanged();
        }

        private void RaiseIsSelectedChanged(bool value) {
            OnIsSelectedChanged();
            _IsSelectedPublisher?.RaiseIsSelected(value);
        }

        protected virtual void OnIsSelectedChanged() { }

        private void SelectIfNoButtonsSelected() {
            if (_ButtonGroup == null)
                return;

            // Includes this button itself, so nothing happens if it is already selected.
            bool someOtherButtonSelected = _ButtonGroup.Any(q => q.IsSelected);
            if (!someOtherButtonSelected) {
                IsSelected = true;
            }
        }

        private void SelectIfWasSelected() {
            if (!IsSelected && _WasSelected) {
                IsSelected = true;
            }
            // Even when restored from _WasSelected, a default button schedules the fallback check
            // in case the group ends up empty.
            if (IsSelectedByDefault) {
                DelayedCheckForNoButtonsSelected();
            }
        }

        /// <summary>
        /// Selection is refused while invisible, and deselection is refused when GetCannotDeselect
        /// says so; only a real change records history and publishes.
        /// </summary>
        private void SetIsSelected(bool value) {
            if (value == _IsSelected)
                return;

            if (value && !IsVisible)
                return;

            if (!value && GetCannotDeselect())
                return;

            if (SetProperty<bool>(ref _IsSelected, value, nameof(IsSelected))) {
                UpdateWasSelected(value);
                RaiseIsSelectedChanged(value);
            }
        }

        private void SubscribeToGroupButtonPropertyChanged() {
            _ButtonGroupOmittingSelf?.ToList().ForEach(q => {
                q.PropertyChanged += GroupButton_PropertyChanged;
            });
        }

        private void UnsubscribeFromGroupButtonPropertyChanged() {
            _ButtonGroupOmittingSelf?.ToList().ForEach(q => {
                q.PropertyChanged -= GroupButton_PropertyChanged;
            });
        }

        private void UpdateIsSelectedOnIsVisibleChanged() {
            if (!IsVisible) {
                Deselect();
                return;
            }
            SelectIfWasSelected();
        }

        private void UpdateWasSelected(bool value) {
            // A deselection caused only by the navigation parent hiding this button keeps
            // _WasSelected, so the button reselects when the parent shows it again.
            if (!value && IsHiddenDueToNavigationParentState)
                return;

            _WasSelected = value;
        }

        #endregion Methods

        #region IDisposable - Dispose

        protected override void Dispose(bool disposing) {
            if (_Disposed)
                return;

            if (disposing) {
                UnsubscribeFromGroupButtonPropertyChanged();
                // Disposed after unhooking the group so no late property change publishes through
                // a disposed publisher.
                _IsSelectedPublisher?.Dispose();
            }
            base.Dispose(disposing);
            _Disposed = true;
        }

        #endregion IDisposable - Dispose
    }
}

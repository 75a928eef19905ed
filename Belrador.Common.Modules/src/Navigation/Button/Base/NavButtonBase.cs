/*
 * Keeps a navigation button's selection in step with its visibility and with the other buttons of
 * its group. Every accepted selection change is published on the event aggregator, keyed by the
 * button's UniqueId. SetButtonGroup has to run before the group rules work: it records the group
 * and listens to PropertyChanged on every other member, so a peer becoming selected deselects this
 * one. Hiding a button deselects it, and showing it selects it again if _WasSelected is set. A
 * button that is selected by default also schedules a check 200 ms later and selects itself if
 * nothing in the group is selected.
 */
namespace Belrador.Common.Modules.Navigation.Button.Base {
    using Belrador.Common.Modules.Navigation.Item.Base;
    using Belrador.Common.Modules.Navigation.Item;
    using Prism.Events;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;

    public abstract class NavButtonBase<TView> : NavBarItemBase, INavButton, INavButtonGroup, INavButtonParameters<TView> {
        #region Fields

        private bool _IsSelected;
        private NavButtonIsSelectedPublisher _IsSelectedPublisher;

        private IEnumerable<INavButton> _ButtonGroup;
        private IEnumerable<INavButton> _ButtonGroupOmittingSelf;
        private bool _WasSelected;

        #endregion Fields

        #region Constructors

        public NavButtonBase(IEventAggregator eventAggregator, INavButtonParameters<TView> parameters) : base(eventAggregator, parameters) {
            // Seeding _WasSelected from IsSelectedByDefault makes a default button select itself
            // the first time it becomes visible, through SelectIfWasSelected.
            _WasSelected = IsSelectedByDefault;
            // The publisher is tagged with this button's UniqueId, so NavButtonSubscriber
            // instances created for the same id follow its state.
            _IsSelectedPublisher = new NavButtonIsSelectedPublisher(EventAggregator, UniqueId);
        }

        #endregion Constructors

        #region Properties

        public bool IsSelected {
            get { return _IsSelected; }
            set { SetIsSelected(value); }
        }

        protected override void OnIsVisibleChanged() {
            UpdateIsSelectedOnIsVisibleChanged();
        }

        private void UpdateWasSelected(bool value) {
            _WasSelected = value;
        }

        /// <summary>
        /// If set to true, is the default selected item on navigation IF NO OTHER ITEMS are set to visible AND within the same group/>
        /// </summary>
        public bool IsSelectedByDefault => Parameters.IsSelectedByDefault;

        public TView NavigatesTo => Parameters.NavigatesTo;

        protected INavButtonParameters<TView> Parameters => _Parameters as INavButtonParameters<TView>;

        #endregion Properties

        #region Methods

        public override void Refresh() {
            base.Refresh();
            // Re-publishes the current state even when it has not changed, letting listeners that
            // missed earlier events resynchronise.
            _IsSelectedPublisher.RaiseIsSelected(IsSelected);
        }

        /// <summary>
        /// This fires for any property change on a peer, not just IsSelected; when the peer is
        /// selected, this button is deselected, subject to GetCannotDeselect. A default button also
        /// re-arms the delayed check, so a group left with nothing selected falls back to it.
        /// </summary>
        private void GroupButton_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            var navButton = sender as INavButton;
            if (navButton.IsSelected) {
                IsSelected = false;
            }

            if (IsSelectedByDefault) {
                DelayedCheckForNoButtonsSelected();
            }
        }

        private void Deselect() {
            if (IsSelected) {
                IsSelected = false;
            }
        }

        private void UpdateIsSelectedOnIsVisibleChanged() {
            if (!IsVisible) {
                Deselect();
                return;
            }
            SelectIfWasSelected();
        }

        /// <summary>
        /// Example: a default button starts with _WasSelected true and _IsSelected false, so its
        /// first visibility switch selects it; every later accepted change overwrites _WasSelected.
        /// </summary>
        private void SelectIfWasSelected() {
            if (!IsSelected && _WasSelected) {
                IsSelected = true;
            }
            if (IsSelectedByDefault) {
                DelayedCheckForNoButtonsSelected();
            }
        }

        /// <summary>
        /// _ButtonGroup includes this button, so a button that is already selected counts too and
        /// nothing changes; without a group the method returns early.
        /// </summary>
        private void SelectIfNoButtonsSelected() {
            if (_ButtonGroup == null)
                return;

            bool someOtherButtonSelected = _ButtonGroup.Any(q => q.IsSelected);
            if (!someOtherButtonSelected) {
                IsSelected = true;
            }
        }

        /// <summary>
        /// Returns true to block a deselect. An unselected button blocks it, since there is nothing
        /// to clear, and a hidden one always allows it. A visible selected button allows it only
        /// when another peer is selected, which relies on SetButtonGroup having run. Example: in a
        /// group of A (selected), B and C, setting A false is refused; once B becomes selected, A's
        /// handler clears A.
        /// </summary>
        private bool GetCannotDeselect() {
            if (!IsSelected)
                return true;

            if (!IsVisible)
                return false;

            bool otherItemIsSelected = _ButtonGroupOmittingSelf.Any(q => q.IsSelected);
            if (!otherItemIsSelected)
                return true;

            return false;
        }

        /// <summary>
        /// The check runs 200 ms later on a continuation that is not awaited, so it sees the group
        /// after that interval rather than in the middle of a change.
        /// </summary>
        private void DelayedCheckForNoButtonsSelected() {
            Task.Delay(200).ContinueWith((_) => {
                SelectIfNoButtonsSelected();
            });
        }

        public void SetButtonGroup(IEnumerable<INavButton> buttonGroup) {
            // Throws on a null group. The peer list is copied with ToList, so subscriptions cover
            // the members present now, while _ButtonGroup keeps the passed sequence and is
            // enumerated again on each check.
            _ButtonGroup = buttonGroup ?? throw new ArgumentNullException(nameof(buttonGroup), "button group cannot be null");
            _ButtonGroupOmittingSelf = _ButtonGroup.Where(q => q.UniqueId != UniqueId).ToList();
            SubscribeToGroupButtonPropertyChanged();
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

        /// <summary>
        /// The guards run in order: the call does nothing on an unchanged value, refuses to select
        /// while hidden, and refuses a deselect that GetCannotDeselect blocks. Only after these
        /// does it store the value, remember it and notify.
        /// </summary>
        protected virtual void SetIsSelected(bool value) {
            if (value == _IsSelected)
                return;

            if (value && !IsVisible)
                return;

            if (!value && GetCannotDeselect())
                return;

            if (SetProperty<bool>(ref _IsSelected, value, nameof(IsSelected))) {
                UpdateWasSelected(value);
                // OnIsSelectedChanged runs before the event is published.
                RaiseIsSelectedChanged(value);
            }
        }

        protected abstract void OnIsSelectedChanged();

        private void RaiseIsSelectedChanged(bool value) {
            OnIsSelectedChanged();
            _IsSelectedPublisher?.RaiseIsSelected(value);
        }

        #endregion Methods
    }
}

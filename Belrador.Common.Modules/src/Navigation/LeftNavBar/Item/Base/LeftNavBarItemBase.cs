/*
 * Hides and shows a left-bar item according to the state of the nav buttons it depends on.
 * SetNavigationParents stores the parent buttons and subscribes to their PropertyChanged. Each
 * change re-checks whether every parent is both visible and selected, records the answer in
 * IsHiddenDueToNavigationParentState, and calls SetIsVisible only when the current visibility
 * differs. The SetIsVisible override then forces false while that flag is set, so a request from
 * elsewhere to show the item becomes a hide. Dispose removes the subscriptions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using Prism.Events;

using Belrador.Common.Modules.Navigation.Button;
using Belrador.Common.Modules.Navigation.Item;
using Belrador.Common.Modules.Navigation.Item.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.SubCommand;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.MultiLineCommand;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.CommandsContainerItem;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.SingleLineCommand;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base
{
    public abstract class LeftNavBarItemBase : NavBarItemBase, ILeftNavBarItem
    {
        /// <summary>
        /// Makes Dispose run its unsubscribe and base disposal at most once.
        /// </summary>
        private bool _Disposed;

        #region Constructors

        public LeftNavBarItemBase(IEventAggregator eventAggregator, ILeftNavBarItemParameters parameters) : base(eventAggregator,
                                                                                                                 parameters)
        {
        }

        #endregion Constructors

        #region Public Properties

        public LeftNavItemType LeftNavItemType
        {
            get
            {
                return this.Parameters.LeftNavItemType;
            }
        }

        public IEnumerable<Guid> NavigationParentIds
        {
            get
            {
                return this.Parameters.NavigationParentIds;
            }
        }

        #endregion Public Properties

        #region Protected Properties

        /// <summary>
        /// Read by the SetIsVisible override; the show and hide helpers set it before they call
        /// SetIsVisible.
        /// </summary>
        protected bool IsHiddenDueToNavigationParentState { get; private set; }
        protected IEnumerable<INavButton> NavigationParents { get; private set; }
        protected ILeftNavBarItemParameters Parameters
        {
            get
            {
                return this._Parameters as ILeftNavBarItemParameters;
            }
        }

        #endregion  Protected Properties

        #region Public Methods

        public void SetNavigationParent(Navigation.Button.INavButton parent)
        {
            SetNavigationParents(new List<INavButton> { parent });
        }

        public void SetNavigationParents(IEnumerable<INavButton> parents)
        {
            // An empty sequence is rejected like null, so once set, NavigationParents always holds
            // at least one parent.
            if (parents == null || parents.Any() == false)
            {
                throw new ArgumentNullException(paramName: "parent",
                                                message: "INavButton parent cannot be null");
            }

            this.NavigationParents = parents;
            // Visibility is not evaluated here; the item keeps its current state until the first
            // PropertyChanged from any parent.
            SubscribeToNavigationParentPropertyChanged();
        }

        #endregion  Public Methods

        #region Protected Methods

        /// <summary>
        /// Any property change triggers the re-check, since e.PropertyName is not inspected; an
        /// override that skips the call stops parent-driven visibility.
        /// </summary>
        protected virtual void NavigationParent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateVisibilityFromNavigationParentState();
        }

        /// <summary>
        /// Short circuit the change of visibility here and override bool with false if hidden because the navigation parent state interceded with setting visibility to something disagreeable
        /// </summary>
        protected override void SetIsVisible(bool value)
        {
            // LeftNavCommandBase overrides this with its own flag and then calls this version, so
            // a command item is shown only when neither flag is set.
            bool visibilityBool = value;

            if (this.IsHiddenDueToNavigationParentState)
            {
                //True means we have to hide because of the NavState
                //False means we should  show because the NavState starts everything out in a visible state
                visibilityBool = false;
            }

            base.SetIsVisible(visibilityBool);
        }

        #endregion  Protected Methods

        #region Private Methods

        void HideButtonDueToNavigationParentState()
        {
            // The flag is kept even when the item is already hidden, so a later SetIsVisible(true)
            // from elsewhere is still forced to false.
            this.IsHiddenDueToNavigationParentState = true;

            if (IsVisible == false)
            {
                return;
            }

            SetIsVisible(false);
        }

        void ShowButtonDueToNavigationParentState()
        {
            // Clearing the flag first lets the following SetIsVisible(true) pass the override; in
            // the reverse order it would be forced back to false.
            this.IsHiddenDueToNavigationParentState = false;

            if (IsVisible == true)
            {
                return;
            }

            SetIsVisible(true);
        }

        void SubscribeToNavigationParentPropertyChanged()
        {
            if (this.NavigationParents == null)
            {
                return;
            }

            foreach (var navItem in this.NavigationParents)
            {
                navItem.PropertyChanged += NavigationParent_PropertyChanged;
            }
        }

        void UnsubscribeFromNavigationParentPropertyChanged()
        {
            if (this.NavigationParents == null)
            {
                return;
            }

            foreach (var navItem in this.NavigationParents)
            {
                navItem.PropertyChanged -= NavigationParent_PropertyChanged;
            }
        }

        void UpdateVisibilityFromNavigationParentState()
        {
            // Example: parent A is visible and selected, parent B is visible but not selected, so
            // All is false and the item hides; it shows again once B is selected too.
            if (this.NavigationParents.All(q => q.IsVisible == true && q.IsSelected == true))
            {
                ShowButtonDueToNavigationParentState();
            }
            else
            {
                HideButtonDueToNavigationParentState();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            if (disposing)
            {
                UnsubscribeFromNavigationParentPropertyChanged();
            }

            base.Dispose(disposing);
            _Disposed = true;
        }

        #endregion Private Methods
    }
}

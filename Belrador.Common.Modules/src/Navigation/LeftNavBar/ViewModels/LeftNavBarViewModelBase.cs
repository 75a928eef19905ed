/*
 * Builds and wires the left navigation bar for one view type. The constructor turns item
 * parameters into an Index-ordered Collection, resolves each item's navigation parents among the
 * left items and the given top nav buttons, then links buttons that share a group id. These steps
 * must run in that order because the last two read Collection. Parent lookup searches direct
 * candidates first and then the children of items that have children, and unresolved top-level
 * items make construction throw. After construction, ConnectMethodViewNavigation uses the shared
 * NavigationMap to attach method view items to their matching top-level button.
 */
using Belrador.Common.Modules.Method.Maps;
using Belrador.Common.Modules.Method.ViewItem;
using Belrador.Common.Modules.Navigation.Button;
using Belrador.Common.Modules.Navigation.Item.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Button.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.ItemContainer;
using Belrador.Common.Modules.Navigation.Maps;
using Belrador.Common.Modules.Navigation.TopNavBar.Button;
using Belrador.MVVM.Models;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.ViewModels
{
    public abstract class LeftNavBarViewModelBase<TView> : EventAggregatorBindableBase, IRefreshable
    {
        #region Public Properties
        /// <summary>
        /// Holds only top-level items. Children of containers live in their own Collection and are
        /// reached through ILeftNavHasChildren.
        /// </summary>
        public List<LeftNavBarItemBase> Collection { get; private set; } = new List<LeftNavBarItemBase>();
        #endregion

        #region Constructor
        public LeftNavBarViewModelBase(IEventAggregator eventAggregator, IEnumerable<ILeftNavBarItemParameters> itemParameters, IEnumerable<TopNavButton<TView>> topNavButtons)
            : base(eventAggregator)
        {
            // Must run first: SetParents and SetButtonGroups both walk Collection, which is empty
            // until this fills it.
            AddLeftNavBarButtons(itemParameters);
            SetParents(topNavButtons);
            SetButtonGroups();
        }
        #endregion

        #region Methods
        public void Refresh()
        {
            // Iterates a copy, so the loop is unaffected if a refresh changes Collection. Only
            // top-level items are called here.
            Collection.ToList()
                .ForEach(q =>
                {
                    q.Refresh(); 
                });
        }
        
        private void AddLeftNavBarButtons(IEnumerable<ILeftNavBarItemParameters> itemParameters)
        {
            if (itemParameters == null)
            {
                throw new ArgumentNullException("buttons", "Left nav bar map buttons cannot be null");
            }

            // An empty parameter list is rejected the same way as null, so a bar starts with at
            // least one item.
            if (!itemParameters.Any())
            {
                throw new ArgumentException("buttons", "Left nav bar map buttons cannot be empty");
            }

            List<LeftNavBarItemBase> buttonList = new List<LeftNavBarItemBase>();

            itemParameters.ToList()
                .ForEach(parameters =>
                {
                    // Every parameter object must also implement ILeftNavBarItemFactory. Otherwise
                    // the as cast gives null and the next call throws NullReferenceException.
                    ILeftNavBarItemFactory item = parameters as ILeftNavBarItemFactory;
                    LeftNavBarItemBase leftNavButton = item.CreateLeftNavBarItem(EventAggregator);

                    buttonList.Add(leftNavButton);
                });

            // OrderBy is stable, so items with equal Index keep their input order. For example,
            // indexes 3, 1, 1 from parameters A, B, C give B, C, A.
            buttonList.OrderBy(q => q.Index)
                .ToList()
                .ForEach(q => Collection.Add(q));
        }

        private void SetButtonGroups()
        {
            List<LeftNavButtonBase<TView>> buttons = new List<LeftNavButtonBase<TView>>();

            // Grouped buttons are collected from the top level and from one level of container
            // children. Deeper nesting is not visited.
            foreach (LeftNavBarItemBase item in Collection)
            {
                if (item is LeftNavButtonBase<TView> leftNavButton)
                {
                    if (leftNavButton.HasGroup)
                    {
                        buttons.Add(leftNavButton);
                    }
                }
                else if (item is LeftNavBarItemContainer leftNavItem && leftNavItem.HasChildren)
                {
                    foreach (LeftNavBarItemBase childItem in leftNavItem.Collection)
                    {
                        if (childItem is LeftNavButtonBase<TView> childButton && childButton.HasGroup)
                        {
                            buttons.Add(childButton);
                        }
                    }
                }
            }

            // Each button receives the whole group it belongs to, itself included. For example,
            // GroupIds A, A, B give the two A buttons a two-member group and the B button a group
            // of one.
            foreach (IGrouping<Guid, LeftNavButtonBase<TView>> group in buttons.GroupBy(q => q.GroupId))
            {
                foreach (LeftNavButtonBase<TView> button in group)
                {
                    button.SetButtonGroup(group);
                }
            }
        }
        
        /// <summary>
        /// Returns every nav item whose UniqueId is in the item's NavigationParentIds, looking
        /// first among top-level left items and top nav buttons.
        /// </summary>
        private List<INavButton> GetParents(List<NavBarItemBase> allNavItems, LeftNavBarItemBase leftNavItem)
        {
            // Find the parent in the nav list
            List<NavBarItemBase> parent = allNavItems.Where(q => leftNavItem.NavigationParentIds.Contains(q.UniqueId))?.ToList();

            // The child search runs only when there is no direct match at all. So if an item names
            // one top-level parent and one child parent, only the top-level one is returned.
            if (parent == null || !parent.Any())
            {
                // If the parent was not in the nav list, look through the collections
                // Get all of the current nav items that can have children
                var itemsWithChildrne = allNavItems.OfType<ILeftNavHasChildren>()
                    .Where(q => q.HasChildren)?
                    .SelectMany(q => q.Collection)?
                    .ToList();

                if (itemsWithChildrne == null)
                {
                    throw new Exception($"Cannot set parent of left nav item type {leftNavItem.LeftNavItemType.ToString()} - name: {leftNavItem.HeaderLine1}, parent was not found");
                }

                parent = itemsWithChildrne.Where(q => leftNavItem.NavigationParentIds.Contains(q.UniqueId))?.Cast<NavBarItemBase>()?.ToList();

                // An item with no parent ids, or with ids that match nothing, ends here. Every
                // top-level item must therefore name at least one parent that can be found.
                if (parent == null || !parent.Any())
                {
                    throw new Exception($"Cannot set parent of left nav item type {leftNavItem.LeftNavItemType.ToString()} - name: {leftNavItem.HeaderLine1}, parent was not found");
                }
            }

            // All resolved parents must be buttons. A single non-button parent makes the whole
            // lookup throw.
            if (parent.All(q => q is INavButton))
            {
                return parent.Cast<INavButton>().ToList();
            }

            throw new Exception($"One of the parents is not of type {nameof(INavButton)}");
        }

        /// <summary>
        /// Call after construction. Each map item is connected to the top-level button found for
        /// its view type through NavigationMap.
        /// </summary>
        public void ConnectMethodViewNavigation<TMethodType>(MethodViewItemMap<TMethodType, TView> methodViewItemMap)
        {
            foreach (IMethodViewItem<TMethodType, TView> item in methodViewItemMap)
            {
                item.ConnectNavigation(GetNavButton(item.ViewType));
            }
        }

        private INavButton GetNavButton(TView view)
        {
            if (!NavigationMap<TView>.Instance.ContainsKey(view))
            {
                throw new ArgumentNullException($"No navigation id was found for view {view.ToString()}");
            }

            // A view can map to several ids. The first top-level item in Collection order whose
            // UniqueId is among them wins, and children of containers are not searched.
            List<Guid> navIds = NavigationMap<TView>.Instance[view];

            if (!Collection.Any(q => navIds.Contains(q.UniqueId)))
            {
                throw new ArgumentNullException($"No left nav button was found matching the provided nav id for view {view.ToString()}");
            }

            // The as cast yields null when the matched item is not an INavButton.
            return Collection.First(q => navIds.Contains(q.UniqueId)) as INavButton;
        }

        private void SetParents(IEnumerable<TopNavButton<TView>> topNavButtons)
        {
            // Top nav buttons join the candidate list so left items can name them as parents. The
            // left items themselves are candidates too.
            List<NavBarItemBase> allNavItems = new List<NavBarItemBase>(Collection);
            allNavItems.AddRange(topNavButtons);

            foreach (LeftNavBarItemBase item in Collection)
            {
                List<INavButton> parents = GetParents(allNavItems, item);

                item.SetNavigationParents(parents);

                // Children use the same two-stage lookup inline rather than GetParents. A child
                // whose parents cannot be found throws. A child whose parents include a non-button
                // is left without parents instead of throwing.
                if (item is ILeftNavHasChildren hasChildren)
                {
                    foreach (LeftNavBarItemBase child in hasChildren.Collection)
                    {
                        // See if the parent is in the left nav item list
                        List<NavBarItemBase> childParent = allNavItems.Where(q => child.NavigationParentIds.Contains(q.UniqueId))?.ToList();

                        if (childParent == null || !childParent.Any())
                        {
                            // If the parent was not in the nav list, look through the collections
                            // Get all of the current nav items that can have children
                            var itemsWithChildrne = allNavItems.OfType<ILeftNavHasChildren>()
                                .Where(q => q.HasChildren)?
                                .SelectMany(q => q.Collection)?
                                .ToList();

                            if (itemsWithChildrne == null)
                            {
                                throw new Exception($"Cannot set parent of left nav item type {child.LeftNavItemType.ToString()} - name: {child.HeaderLine1}, parent was not found");
                            }

                            childParent = itemsWithChildrne.Where(q => child.NavigationParentIds.Contains(q.UniqueId))?.Cast<NavBarItemBase>()?.ToList();

                            if (childParent == null || !childParent.Any())
                            {
                                throw new Exception($"Cannot set parent of left nav item type {child.LeftNavItemType.ToString()} - name: {child.HeaderLine1}, parent was not found");
                            }
                        }

                        if (childParent.All(q => q is INavButton))
                        {
                            child.SetNavigationParents(childParent.Cast<INavButton>().ToList());
                        }
                    }
                }
            }
        }
        #endregion
    }
}

/*
 * Base for maps that define the left navigation bar's content, keyed by each item's UniqueId.
 * Derived classes make section factories whose parent ids are either given directly or looked up
 * from top-nav buttons in the supplied top-nav maps. They build item parameters with those
 * factories and register each item through AddMapItem. AddMapItem also records navigation buttons,
 * including the direct children of containers, in the shared NavigationMap before storing the
 * item. MapMethodModule does this for a method view model: a load/save container, then one button
 * per method view item.
 */
using Belrador.Common.Modules.Map.Base;
using Belrador.Common.Modules.Method.ViewItem;
using Belrador.Common.Modules.Method.ViewModels;
using Belrador.Common.Modules.Navigation.Button.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Factory.Parameters;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.ItemContainer;
using Belrador.Common.Modules.Navigation.Maps;
using Belrador.Common.Modules.Navigation.TopNavBar.Enums;
using Belrador.Common.Modules.Navigation.TopNavBar.Map;
using Belrador.Common.Modules.Navigation.Utils;
using Belrador.Common.Modules.Process.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Map
{
    public abstract class LeftNavBarMapBase<TProcessType, TView> : GenericMapBase<Guid, ILeftNavBarItemParameters>
    {
        #region Private Properties

        private readonly ProcessMapBase<TProcessType> _ProcessMap;
        private readonly ViewModelMapBase<TView> _ViewModelMap;
        /// <summary>
        /// The top-nav lookups search this list in order, so when several maps contain the same
        /// key, the first one given wins.
        /// </summary>
        private List<TopNavBarMapBase<TView>> _TopNavBarMaps = new List<TopNavBarMapBase<TView>>();
        #endregion

        #region Constructors

        public LeftNavBarMapBase(ProcessMapBase<TProcessType> processMap, ViewModelMapBase<TView> viewModelMap, TopNavBarMapBase<TView> topNavBarMap) : this(processMap, viewModelMap, new List<TopNavBarMapBase<TView>> { topNavBarMap })
        {
        }

        public LeftNavBarMapBase(ProcessMapBase<TProcessType> processMap, ViewModelMapBase<TView> viewModelMap, IEnumerable<TopNavBarMapBase<TView>> topNavBarMaps)
        {
            _ProcessMap = processMap ?? throw new ArgumentNullException(nameof(processMap));
            _ViewModelMap = viewModelMap ?? throw new ArgumentNullException(nameof(viewModelMap));
            // At least one top-nav map is required, since the top-nav factory methods resolve
            // button ids only against these maps.
            if (topNavBarMaps == null || !topNavBarMaps.Any())
            {
                throw new ArgumentException($"{nameof(topNavBarMaps)} cannot be null or empty");
            }

            _TopNavBarMaps.AddRange(topNavBarMaps);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Registers an item under its own UniqueId and returns that id, so a caller can pass it to
        /// GetNewLeftNavChildSectionFactory as the parent of a following section.
        /// </summary>
        protected Guid AddMapItem(ILeftNavBarItemParameters value)
        {
            AddMapItem(value.UniqueId, value);

            return value.UniqueId;
        }

        protected LeftNavNavigationSectionFactory<TView> GetNewLeftNavChildSectionFactory(IEnumerable<Guid> navigationParentIds, int startingIndex = 0)
        {
            return new LeftNavNavigationSectionFactory<TView>(navigationParentIds, startingIndex);
        }

        protected LeftNavNavigationSectionFactory<TView> GetNewLeftNavChildSectionFactory(Guid navigationParentId, int startingIndex = 0)
        {
            return GetNewLeftNavChildSectionFactory(new List<Guid> { navigationParentId }, startingIndex);
        }

        /// <summary>
        /// Create a Navigation SectionFactory to add LeftNav children to the specified top nav buttons
        /// </summary>
        /// <param name="topNavButton">Top nav button to add children to</param>
        /// <param name="startingIndex">Starting index of this section of children in the container</param>
        protected LeftNavNavigationSectionFactory<TView> GetNewTopNavChildSectionFactory(TopNavButtonType topNavButton, int startingIndex = 0)
        {
            return GetNewTopNavChildSectionFactory(new List<TopNavButtonType>() { topNavButton }, startingIndex);
        }

        /// <summary>
        /// Create a Navigation SectionFactory to add LeftNav children to the specified top nav buttons
        /// </summary>
        /// <param name="topNavButtons">Top nav buttons to add children to</param>
        /// <param name="startingIndex">Starting index of this section of children in the container</param>
        protected LeftNavNavigationSectionFactory<TView> GetNewTopNavChildSectionFactory(IEnumerable<TopNavButtonType> topNavButtons, int startingIndex = 0)
        {
            // Each button is resolved by the first top-nav map that holds the button's enum name
            // as a key, then by that map's GetButtonId; a button missing from all maps gives a
            // null map and the call throws. ToList resolves the ids now rather than when the
            // factory reads them.
            return new LeftNavNavigationSectionFactory<TView>(topNavButtons.Select(q => GetTopNavBarMap(q).GetButtonId(q)).ToList(), startingIndex);
        }

        protected LeftNavNavigationSectionFactory<TView> GetNewTopNavChildSectionFactory(string topNavButtonName, int startingIndex = 0)
        {
            return GetNewTopNavChildSectionFactory(new List<string>() { topNavButtonName }, startingIndex);
        }

        protected LeftNavNavigationSectionFactory<TView> GetNewTopNavChildSectionFactory(IEnumerable<string> topNavButtonNames, int startingIndex = 0)
        {
            // Same as the enum overload, but the names are looked up exactly as given.
            return new LeftNavNavigationSectionFactory<TView>(topNavButtonNames.Select(q => GetTopNavBarMap(q).GetButtonId(q)).ToList(), startingIndex);
        }

        /// <summary>
        /// Get process of type provided
        /// </summary>
        protected TProcess GetProcess<TProcess>(TProcessType processType) where TProcess : class, IProcessCommands
        {
            return _ProcessMap.GetProcess<TProcess>(processType);
        }

        /// <summary>
        /// Get process of type provided. Returns the first result that matches TProcess.
        /// </summary>
        protected TProcess GetProcess<TProcess>() where TProcess : class, IProcessCommands
        {
            return _ProcessMap.GetProcess<TProcess>();
        }

        /// <summary>
        /// Get viewModel of type provided for the provided navigation view
        /// </summary>
        protected TViewModel GetViewModel<TViewModel>(TView view) where TViewModel : class
        {
            return _ViewModelMap.GetViewModel<TViewModel>(view);
        }

        /// <summary>
        /// Get the first viewModel of type provided. Returns null if no match for TViewModel was found
        /// </summary>
        protected TViewModel GetViewModel<TViewModel>() where TViewModel : class
        {
            return _ViewModelMap.GetViewModel<TViewModel>();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Navigation registration happens before the item is stored in this map. Only the
        /// container's direct children are registered separately, and they are not added to this
        /// map as items of their own.
        /// </summary>
        private void AddMapItem(Guid key, ILeftNavBarItemParameters value)
        {
            if (value is INavButtonParameters<TView> navButtonParameters)
            {
                NavigationMap<TView>.Instance.AddNavigationItem(navButtonParameters);
            }

            if (value is ILeftNavItemContainerParameters container && container.HasChildren)
            {
                foreach (var child in container.Children)
                {
                    if (child is INavButtonParameters<TView> childNav)
                    {
                        NavigationMap<TView>.Instance.AddNavigationItem(childNav);
                    }
                }
            }

            base.AddMapItem(key, value);
        }

        private void AddMethodViewNavigationButton<TMethodType>(LeftNavNavigationSectionFactory<TView> factory, Guid groupId, IMethodViewItem<TMethodType, TView> methodViewItem, string filter)
        {
            // Each method button gets its own hide monitor built from the item's Extension, using
            // ShowOnIdMatch against "CurrentMethod" and the caller's filter.
            var monitor = HideBehavior.IHideBehaviorMonitorFactory.CreateSingleValueMonitor(methodViewItem.Extension, HideBehavior.IdMatchBehavior.ShowOnIdMatch, "CurrentMethod", filter);

            var navButtonParameters = factory.CreateNavigation(methodViewItem.ViewType, groupId, methodViewItem.NavButtonHeader, monitor, isDefault: methodViewItem.IsDefault);
            AddMapItem(navButtonParameters);
        }

        private TopNavBarMapBase<TView> GetTopNavBarMap(TopNavButtonType topNavButtonType)
        {
            // FirstOrDefault returns null when no map has the key; the enum value is looked up by
            // its ToString name.
            return _TopNavBarMaps.FirstOrDefault(q => q.ContainsKey(topNavButtonType.ToString()));
        }

        private TopNavBarMapBase<TView> GetTopNavBarMap(string uniqueId)
        {
            return _TopNavBarMaps.FirstOrDefault(q => q.ContainsKey(uniqueId.ToString()));
        }
        /// <summary>
        /// Adds the load/save container built from the view model's commands, then one navigation
        /// button per method view item in ascending Index order. For example, items with Index 2,
        /// 0, 1 become buttons in the order 0, 1, 2. All those buttons share one fresh group id
        /// taken from the global pool.
        /// </summary>
        protected void MapMethodModule<TMethodType>(MethodViewModelBase<TMethodType, TView> methodViewModel, LeftNavNavigationSectionFactory<TView> factory, string filter)
        {
            AddMapItem(factory.CreateFileLoadSaveContainer(methodViewModel.LoadMethodCommand, methodViewModel.SaveMethodCommand, "Load Method", "Save Method"));

            var groupId = GlobalGuidPool.Instance.GetNextUniqueGuid();

            foreach (var methodViewItem in methodViewModel.MethodViewItemMap.OrderBy(q => q.Index))
            {
                AddMethodViewNavigationButton(factory, groupId, methodViewItem, filter);
            }
        }

        /// <summary>
        /// Works like the overload above, but between the container and the method buttons it adds
        /// a button to navigatesTo under parentGroupId, and it uses header as every method button's
        /// filter.
        /// </summary>
        protected void MapMethodModule<TMethodType>(MethodViewModelBase<TMethodType, TView> methodViewModel, LeftNavNavigationSectionFactory<TView> factory, TView navigatesTo, string header, Guid parentGroupId)
        {
            AddMapItem(factory.CreateFileLoadSaveContainer(methodViewModel.LoadMethodCommand, methodViewModel.SaveMethodCommand, "Load Method", "Save Method"));

            AddMapItem(factory.CreateNavigation(navigatesTo, parentGroupId, header, false, null, true));

            var groupId = GlobalGuidPool.Instance.GetNextUniqueGuid();

            foreach (var methodViewItem in methodViewModel.MethodViewItemMap.OrderBy(q => q.Index))
            {
                AddMethodViewNavigationButton(factory, groupId, methodViewItem, header);
            }
        }
        #endregion
    }
}

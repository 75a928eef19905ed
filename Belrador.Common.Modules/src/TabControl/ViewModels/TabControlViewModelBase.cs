using Belrador.Common.Modules.Navigation.Maps;
using Belrador.Common.Modules.Navigation.TabControl.Item;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrador.Common.Modules.TabControl.ViewModels
{
    /// <summary>
    /// TabControlViewModelBase class compresses on boiler-plate
    /// to create a view-model to supply the tab-items to the
    /// tabControl view.
    /// </summary>
    /// <typeparam name="TView">The type of the view.</typeparam>
    public abstract class TabControlViewModelBase<TView>
        : EventAggregatorBindableBase
    {
        #region Propertyes

        /// <summary>
        /// Holds tabs in parameter order, without toggle views. GetTabItem searches this list.
        /// </summary>
        public List<TabItem<TView>> Collection { get; } = new List<TabItem<TView>>();

        #endregion Propertyes

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TabControlViewModelBase{TView}"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="tabItemParameters">The tab item parameters.</param>
        /// <param name="viewModelMap">The view model map.</param>
        /// <exception cref="ArgumentNullException">tabItemParameters - Tab item parameters cannot be null</exception>
        /// <exception cref="ArgumentException">tabItemParameters - Tab item parameters cannot be empty</exception>
        /// <exception cref="ArgumentNullException">viewModelMap - View Model map cannot be null</exception>
        public TabControlViewModelBase(
            IEventAggregator eventAggregator,
            IEnumerable<ITabItemParameters<TView>> tabItemParameters,
            ViewModelMapBase<TView> viewModelMap)
            : base(eventAggregator)
        {
            AddTabItems(tabItemParameters, viewModelMap);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Gets a tab item using the associate view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns></returns>
        public ITabItem GetTabItem(TView view)
        {
            // Returns null when no tab holds the view. A tab whose View is null throws here.
            return Collection.FirstOrDefault(q => q.View.Equals(view));
        }

        /// <summary>
        /// Adds the tab-items.
        /// </summary>
        /// <param name="tabItemParameters">The tab item parameters.</param>
        /// <param name="viewModelMap">The view model map.</param>
        /// <exception cref="ArgumentNullException">
        /// tabItemParameters - Tab item parameters cannot be null
        /// or
        /// viewModelMap - View Model map cannot be null
        /// </exception>
        /// <exception cref="ArgumentException">tabItemParameters - Tab item parameters cannot be empty</exception>
        private void AddTabItems(
            IEnumerable<ITabItemParameters<TView>> tabItemParameters,
            ViewModelMapBase<TView> viewModelMap)
        {
            // The checks run before any tab is built, so a bad argument leaves Collection empty.
            if (tabItemParameters == null) { throw new ArgumentNullException("tabItemParameters", "Tab item parameters cannot be null"); }
            // A sequence with items that are all toggle views passes this check, but still
            // produces no tabs.
            if (tabItemParameters.Any() == false) { throw new ArgumentException("Tab item parameters cannot be empty", "tabItemParameters"); }
            if (viewModelMap == null) { throw new ArgumentNullException("viewModelMap", "View Model map cannot be null"); }

            var tabItems = new List<TabItem<TView>>();

            // Toggle views are left out. For each other parameter, viewModelMap supplies the view
            // model keyed by its view.
            tabItemParameters
                .Where(q => q.ViewType != Navigation.TabControl.Enums.ViewType.ToggleView) 
                .ToList()
                .ForEach(q => tabItems
                .Add(new TabItem<TView>(EventAggregator, q, viewModelMap[q.View])));

            // Items are added only after every TabItem has been built. If one constructor or map
            // lookup fails, nothing is added.
            tabItems.ForEach(q => Collection.Add(q));
        }

        #endregion Methods
    }
}

/*
 * Represents one selectable method: it passes through values from its parameter object and, at
 * construction, turns every entry of its view map into a view item. All view items of one method
 * share a single subscriber to the current-method event for the given filter. Each view is also
 * registered in the shared view item map, keyed by view type. Construction throws if the view map
 * is null or empty.
 */
using Belrador.Common.Modules.Method.Maps;
using Belrador.Common.Modules.Method.Models;
using Belrador.Common.Modules.Method.ViewItem;
using Belrador.MVVM.Models.Base;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrador.Common.Modules.Method.Item
{
    public sealed class MethodItem<TMethodType, TViewType> : EventAggregatorBindableBase, IMethodItem<TMethodType, TViewType>
    {
        /// <summary>
        /// Backs Extension, Index, MethodType and ViewModel, which read through to it on every
        /// access.
        /// </summary>
        private IMethodItemParameters<TMethodType, TViewType> _Parameters;

        #region Constructor
        public MethodItem(IEventAggregator eventAggregator, IMethodItemParameters<TMethodType, TViewType> parameters, string filter) : base(eventAggregator)
        {
            _Parameters = parameters;
            // Views is built once here. CreateViews reads ViewModel, which goes through
            // _Parameters, so the assignment on the line before must come first.
            Views = CreateViews(parameters.MethodViewMap, parameters.MethodViewItemMap, filter);
        }
        #endregion //Constructor

        #region Properties
        public string Extension { get { return _Parameters.Extension; } }
        public int Index { get { return _Parameters.Index; } }
        public TMethodType MethodType { get { return _Parameters.MethodType; } }
        public IFileViewModelBase ViewModel { get { return _Parameters.ViewModel; } }
        public IEnumerable<IMethodViewItem<TMethodType, TViewType>> Views { get; }
        #endregion //Properties

        #region Private Methods
        private IEnumerable<IMethodViewItem<TMethodType, TViewType>> CreateViews(
            MethodItemViewMapBase<TMethodType, TViewType> viewMap,
            MethodViewItemMap<TMethodType, TViewType> viewItemMap,
            string filter)
        {
            #region Exceptions
            if (viewMap == null || !viewMap.Any())
            {
                throw new ArgumentException("viewMap cannot be null or empty");
            }
            #endregion //Exceptions

            // One subscriber is created per method item, before the loop, and handed to every view
            // so they all react to the same filtered event.
            CurrentMethodChangedSubscriber methodChangedSubscriber = new CurrentMethodChangedSubscriber(EventAggregator, filter);

            List<IMethodViewItem<TMethodType, TViewType>> items = new List<IMethodViewItem<TMethodType, TViewType>>();
            foreach (var viewParameters in viewMap)
            {
                MethodViewItem<TMethodType, TViewType> view = new MethodViewItem<TMethodType, TViewType>(EventAggregator, ViewModel, viewParameters, methodChangedSubscriber);
                // Any exception from this registration is swallowed inside MapMethodViewItem, and
                // the view is still added to this method's own list.
                viewItemMap.MapMethodViewItem(view);
                items.Add(view);
            }
            return items;
        }
        #endregion //Private Methods
    }
}

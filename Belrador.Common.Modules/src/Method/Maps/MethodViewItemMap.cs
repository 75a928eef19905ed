/*
 * Map from view type to view item, filled by MethodItem as it creates views; MethodViewModelBase
 * later exposes its values as the list of all view items.
 */
using Belrador.Common.Modules.Map.Base;
using Belrador.Common.Modules.Method.ViewItem;
using System;

namespace Belrador.Common.Modules.Method.Maps
{
    public sealed class MethodViewItemMap<TMethodType, TViewType> : GenericMapBase<TViewType, IMethodViewItem<TMethodType, TViewType>>
    {
        #region Constructor
        public MethodViewItemMap()
        {
        }
        #endregion //Constructor

        #region Methods
        internal void MapMethodViewItem(IMethodViewItem<TMethodType, TViewType> methodViewItem)
        {
            if (methodViewItem == null)
            {
                throw new ArgumentNullException(nameof(methodViewItem));
            }

            // Any exception from the add is discarded, so building continues and the method item
            // still keeps the view in its own list.
            try
            {
                AddMapItem(methodViewItem.ViewType, methodViewItem);
            }
            catch (Exception) { }
        }
        #endregion //Methods
    }
}

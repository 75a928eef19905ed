/*
 * Lets derived views register as tab items through MapViewToTabItem, which builds a
 * TabItemParameters from the view, its ViewType and a name formed from the view's text, and stores
 * it in the base map, where a view that is already mapped throws ArgumentException.
 */
using Belrador.Common.Modules.Map.Base;
using Belrador.Common.Modules.Navigation.TabControl.Enums;
using Belrador.Common.Modules.Navigation.TabControl.Item;


namespace Belrador.Common.Modules.Navigation.TabControl.Map
{
    public abstract class TabItemViewMapBase<TView> : GenericMapBase<TView, ITabItemParameters<TView>>
    {
        public TabItemViewMapBase()
        { }

        protected void MapViewToTabItem(TView view, ViewType viewType = ViewType.TabItem)
        {
            // Template name is <viewName>Template
            AddMapItem(view, new TabItemParameters<TView>(view, viewType, view.ToString() + "Template"));
        }

        private void AddMapItem(TView key, ITabItemParameters<TView> value)
        {
            base.AddMapItem(key, value);
        }
    }
}

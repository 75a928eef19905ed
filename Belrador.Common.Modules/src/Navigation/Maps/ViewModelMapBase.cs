/*
 * Maps views to view-model objects. Both lookups pass straight through to the base's GetMapItem,
 * either by view key or by requested view-model type alone.
 */
using Belrador.Common.Modules.Map.Base;

namespace Belrador.Common.Modules.Navigation.Maps
{
    public abstract class ViewModelMapBase<TView> : GenericMapBase<TView, object>
    {
        public ViewModelMapBase() : base()
        { }
        public TViewModel GetViewModel<TViewModel>(TView view)
                where TViewModel : class
        {
            return GetMapItem<TViewModel>(view);
        }
        public TViewModel GetViewModel<TViewModel>()
                where TViewModel : class
        {
            return GetMapItem<TViewModel>();
        }
    }
}

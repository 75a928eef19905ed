/*
 * Base for a map from method type to method item parameters. Subclasses call AddMapItem once per
 * method. Each entry gets the next index and the single view item map passed to the constructor,
 * so every method registers its views in one shared map.
 */
using Belrador.Common.Modules.Map.Base;
using Belrador.Common.Modules.Method.Item;
using Belrador.Common.Modules.Method.Models;
using Belrador.MVVM.Models.Base;
using Belrador.MVVM.ViewModels.Base;

namespace Belrador.Common.Modules.Method.Maps
{
    public abstract class MethodMapBase<TMethodType, TViewType> : GenericMapBase<TMethodType, IMethodItemParameters<TMethodType, TViewType>>
    {
        /// <summary>
        /// Starts at 1, so the first method added gets index 1. That index later serves as the open
        /// dialog's FilterIndex, which is 1-based.
        /// </summary>
        private int _Index = 1;
        private MethodViewItemMap<TMethodType, TViewType> _MethodViewItemMap = new MethodViewItemMap<TMethodType, TViewType>();

        #region Constructor
        public MethodMapBase(MethodViewItemMap<TMethodType, TViewType> methodViewItemMap)
        {
            _MethodViewItemMap = methodViewItemMap;
        }
        #endregion //Constructor

        #region Methods
        protected void AddMapItem(
            TMethodType methodType,
            MethodItemViewMapBase<TMethodType, TViewType> methodViewMap,
            IFileViewModelBase viewModel)
        {
            IMethodItemParameters<TMethodType, TViewType> item = new MethodItemParameters<TMethodType, TViewType>(_Index++, methodViewMap, _MethodViewItemMap, viewModel);
            AddMapItem(methodType, item);
        }        
        #endregion //Methods
    }
}

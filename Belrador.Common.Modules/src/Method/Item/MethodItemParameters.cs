/*
 * Holds the fixed inputs for building one method item: its index, its view map, the shared view
 * item map and the file view model. Method type and extension are not passed in but read from the
 * first view map entry, so a null or empty map is rejected before that read.
 */
using Belrador.Common.Modules.Method.Maps;
using Belrador.Common.Modules.Method.ViewItem;
using Belrador.MVVM.ViewModels.Base;
using System;
using System.Linq;

namespace Belrador.Common.Modules.Method.Item
{
    public sealed class MethodItemParameters<TMethodType, TViewType> : IMethodItemParameters<TMethodType, TViewType>
    {
        #region Constructor
        public MethodItemParameters(int index, MethodItemViewMapBase<TMethodType, TViewType> methodViewMap, MethodViewItemMap<TMethodType, TViewType> methodViewItemMap, IFileViewModelBase viewModel)
        {
            Index = index;
            if (methodViewMap == null ||!methodViewMap.Any())
            {
                throw new ArgumentException("methodViewMap cannot be null or empty");
            }

            MethodViewMap = methodViewMap;
            MethodViewItemMap = methodViewItemMap;
            // Relies on every view map entry sharing the first entry's method type and extension,
            // which MethodItemViewMapBase ensures by stamping its own values on each entry.
            MethodType = MethodViewMap.First().MethodType;
            Extension = MethodViewMap.First().Extension;
            ViewModel = viewModel;
        }
        #endregion //Constructor

        #region Public Interface Implementation
        public string Extension { get; }

        public int Index { get; }

        public TMethodType MethodType { get; }

        public IFileViewModelBase ViewModel { get; }

        public MethodItemViewMapBase<TMethodType, TViewType> MethodViewMap { get; }

        public MethodViewItemMap<TMethodType, TViewType> MethodViewItemMap { get; }
        #endregion //Public Interface Implementation
    }
}

using Belrador.Common.Modules.Method.Maps;
using Belrador.MVVM.ViewModels.Base;

namespace Belrador.Common.Modules.Method.Item
{
    /// <summary>
    /// One method type: its file view model, its views and the file extension that selects it.
    /// </summary>
    public interface IMethodItemParameters<TMethodType, TViewType>
    {
        string Extension { get; }

        int Index { get; }

        MethodItemViewMapBase<TMethodType, TViewType> MethodViewMap { get; }

        MethodViewItemMap<TMethodType, TViewType> MethodViewItemMap { get; }

        TMethodType MethodType { get; }

        IFileViewModelBase ViewModel { get; }
    }
}

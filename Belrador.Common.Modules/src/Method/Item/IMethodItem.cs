/*
 * A method type at run time: its file extension, order index, file view model and the view items
 * shown for it.
 */
using System.Collections.Generic;
using Belrador.Common.Modules.Method.ViewItem;
using Belrador.MVVM.ViewModels.Base;

namespace Belrador.Common.Modules.Method.Item
{
    public interface IMethodItem<TMethodType, TViewType>
    {
        string Extension { get; }

        int Index { get; }

        TMethodType MethodType { get; }

        IFileViewModelBase ViewModel { get; }

        IEnumerable<IMethodViewItem<TMethodType, TViewType>> Views { get; }
    }
}

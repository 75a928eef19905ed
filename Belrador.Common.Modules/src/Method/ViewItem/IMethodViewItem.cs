using System.ComponentModel;
using Belrador.Common.Modules.Navigation.Button;

namespace Belrador.Common.Modules.Method.ViewItem
{
    /// <summary>
    /// A method view as the template selector sees it.
    /// </summary>
    public interface IMethodViewItem : INotifyPropertyChanged
    {
        string TemplateName { get; }
    }

    /// <summary>
    /// A method view, shown while its method is current and its nav button is selected.
    /// </summary>
    public interface IMethodViewItem<TMethodType, TViewType> : IMethodViewItem, IMethodViewItemParameters<TMethodType, TViewType>
    {
        void ConnectNavigation(INavButton navButton);
    }
}

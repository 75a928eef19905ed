using System.ComponentModel;
using Belrador.Common.Modules.Navigation.TabControl.Enums;

namespace Belrador.Common.Modules.Navigation.TabControl.Item
{
    /// <summary>
    /// A tab item as the tab control sees it: selected while one of its view's nav buttons is.
    /// </summary>
    public interface ITabItem : INotifyPropertyChanged
    {
        bool IsSelected { get; }

        string TemplateName { get; }

        object ViewModel { get; }

        ViewType ViewType { get; }
    }
}

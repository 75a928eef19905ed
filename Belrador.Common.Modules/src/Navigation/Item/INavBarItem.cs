using System;
using System.ComponentModel;

namespace Belrador.Common.Modules.Navigation.Item
{
    /// <summary>
    /// A navigation item at run time: its parameters plus the visibility its hide behavior sets.
    /// </summary>
    public interface INavBarItem : INavBarItemParameters, INotifyPropertyChanged, IDisposable
    {
        bool IsVisible { get; }

        void Refresh();
    }
}

using System;
using System.ComponentModel;

namespace Belrador.Common.Modules.Navigation.Button
{
    /// <summary>
    /// The selection state of a navigation button, as buttons of one group see each other.
    /// </summary>
    public interface INavButton : INotifyPropertyChanged, IDisposable
    {
        bool IsSelected { get; }

        bool IsVisible { get; }

        Guid UniqueId { get; }
    }
}

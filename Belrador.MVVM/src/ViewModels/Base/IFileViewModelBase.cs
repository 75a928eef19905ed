/*
 * Bindable view model that loads from a given path, saves to its selected path and exposes a file
 * error message.
 */
using System.ComponentModel;

namespace Belrador.MVVM.ViewModels.Base
{
    /// <summary> The functionality of the FileViewModelBase.</summary>
    public interface IFileViewModelBase : INotifyPropertyChanged
    {
        bool LoadFromPath(string path);
        bool SaveToSelectedFilePath();
        string FileErrorMessage { get; }
    }
}

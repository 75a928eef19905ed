/*
 * Declares the same four load and save BelradorCommand properties as IFileCommands, for view model
 * bases.
 */
using Belrador.MVVM.Commands;

namespace Belrador.MVVM.ViewModels.Base
{
    /// <summary>Defines the commands used by the ViewModelBase.</summary>
    public interface IFileHandlerCommands
    {
        BelradorCommand LoadCommand { get; }
        BelradorCommand LoadDefaultCommand { get; }
        BelradorCommand SaveCommand { get; }
        BelradorCommand SaveDefaultCommand { get; }
    }
}

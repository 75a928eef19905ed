/*
 * Exposes load and save commands, each for a default file and for a chosen one.
 */
using Belrador.MVVM.Commands;

namespace Belrador.MVVM.Modules.FileCommands
{
    public interface IFileCommands
    {
        BelradorCommand LoadDefaultCommand { get; }
        BelradorCommand LoadCommand { get; }
        BelradorCommand SaveDefaultCommand { get; }
        BelradorCommand SaveCommand { get; }
    }
}

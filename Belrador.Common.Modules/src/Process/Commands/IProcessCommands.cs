using Belrador.MVVM.Commands;

namespace Belrador.Common.Modules.Process.Commands
{
    /// <summary>
    /// The start, stop, skip and continue commands of a process.
    /// </summary>
    public interface IProcessCommands
    {
        BelradorCommand ContinueCommand { get; }

        BelradorCommand SkipCommand { get; }

        BelradorCommand StartCommand { get; }

        BelradorCommand StopCommand { get; }
    }
}

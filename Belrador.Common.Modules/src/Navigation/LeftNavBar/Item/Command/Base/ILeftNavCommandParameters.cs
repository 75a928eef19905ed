/*
 * A left nav item definition that runs a command with a parameter and can be hidden while the
 * command is disabled.
 */
using System.Windows.Input;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.Base
{
    public interface ILeftNavCommandParameters : ILeftNavBarItemParameters
    {
        ICommand Command { get; }

        object CommandParameter { get; }

        bool HideOnCommandDisable { get; }
    }
}

using System.Collections.Generic;
using System.Windows.Input;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.ItemContainer
{
    /// <summary>
    /// A container definition: its children and the command whose can-execute disables or hides it.
    /// </summary>
    public interface ILeftNavItemContainerParameters : ILeftNavBarItemParameters
    {
        IEnumerable<ILeftNavBarItemParameters> Children { get; }

        ICommand CommandToMonitorForDisable { get; }

        bool HasChildren { get; }

        bool HideOnCommandDisable { get; }
    }
}

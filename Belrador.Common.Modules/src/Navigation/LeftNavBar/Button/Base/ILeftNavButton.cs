/*
 * A run-time left nav button: both a selectable navigation button and a left nav item.
 */
using Belrador.Common.Modules.Navigation.Button;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Button.Base
{
    public interface ILeftNavButton : INavButton, ILeftNavBarItem
    {
    }
}

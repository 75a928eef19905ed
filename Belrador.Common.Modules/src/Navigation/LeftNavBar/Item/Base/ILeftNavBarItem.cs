/*
 * A run-time left nav item: its left nav definition plus visibility.
 */
using Belrador.Common.Modules.Navigation.Item;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base
{
    public interface ILeftNavBarItem : ILeftNavBarItemParameters, INavBarItem
    {
    }
}

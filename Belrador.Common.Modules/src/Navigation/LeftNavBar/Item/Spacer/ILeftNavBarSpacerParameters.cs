/*
 * A spacer definition; it adds nothing to the common left nav item members.
 */
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Spacer
{
    public interface ILeftNavBarSpacerParameters : ILeftNavBarItemParameters
    {
    }
}

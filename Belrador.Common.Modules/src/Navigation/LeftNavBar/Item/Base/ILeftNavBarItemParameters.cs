using System;
using System.Collections.Generic;
using Belrador.Common.Modules.Navigation.Item;
using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base
{
    /// <summary>
    /// A left nav item definition: its kind and the buttons it is shown under.
    /// </summary>
    public interface ILeftNavBarItemParameters : INavBarItemParameters
    {
        LeftNavItemType LeftNavItemType { get; }

        IEnumerable<Guid> NavigationParentIds { get; }
    }
}

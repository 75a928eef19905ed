using System.Collections.Generic;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base
{
    /// <summary>
    /// A run-time item holding child items, searched when children are linked to their parents.
    /// </summary>
    public interface ILeftNavHasChildren
    {
        List<LeftNavBarItemBase> Collection { get; }

        bool HasChildren { get; }
    }
}

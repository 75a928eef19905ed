/*
 * Definition shared by navigation bar items: the bar, order index, one- or two-line header, unique
 * id, and an optional monitor whose hidden flag can hide the item.
 */
using System;
using Belrador.Common.Modules.HideBehavior;
using Belrador.Common.Modules.Navigation.Enums;

namespace Belrador.Common.Modules.Navigation.Item
{
    public interface INavBarItemParameters
    {
        bool HasHideBehavior { get; }

        string HeaderLine1 { get; }

        string HeaderLine2 { get; }

        IHideBehaviorMonitor HideBehaviorMonitor { get; }

        int Index { get; }

        bool IsMultiLineHeader { get; }

        NavBarType NavBar { get; }

        Guid UniqueId { get; }
    }
}

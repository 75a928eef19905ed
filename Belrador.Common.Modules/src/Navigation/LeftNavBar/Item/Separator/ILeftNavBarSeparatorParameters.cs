/*
 * A separator definition; IsChild and ContainerId tell whether, and in which container, it sits.
 */
using System;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Separator
{
    public interface ILeftNavBarSeparatorParameters : ILeftNavBarItemParameters
    {
        Guid ContainerId { get; }

        bool IsChild { get; }
    }
}

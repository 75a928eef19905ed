using System;
using Belrador.Common.Modules.Navigation.Button.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Button.Base
{
    /// <summary>
    /// A left nav navigation button definition. Buttons with the same GroupId select one at a time.
    /// </summary>
    public interface ILeftNavButtonParameters<TView> : ILeftNavBarItemParameters, INavButtonParameters<TView>
    {
        bool CanToggle { get; }

        Guid GroupId { get; }

        bool HasGroup { get; }
    }
}

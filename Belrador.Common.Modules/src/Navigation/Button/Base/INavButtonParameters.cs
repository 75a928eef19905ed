/*
 * A navigation button definition: the view it opens and whether it starts selected.
 */
using Belrador.Common.Modules.Navigation.Item;

namespace Belrador.Common.Modules.Navigation.Button.Base
{
    public interface INavButtonParameters<TView> : INavBarItemParameters
    {
        bool IsSelectedByDefault { get; }

        TView NavigatesTo { get; }
    }
}

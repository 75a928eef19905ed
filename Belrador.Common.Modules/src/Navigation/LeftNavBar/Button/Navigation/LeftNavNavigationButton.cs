using Belrador.Common.Modules.Navigation.LeftNavBar.Button.Base;
using Prism.Events;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Button.Navigation
{
    /// <summary>
    /// The left nav button that navigates to a view.
    /// </summary>
    public sealed class LeftNavNavigationButton<TView> : LeftNavButtonBase<TView>
    {
        public LeftNavNavigationButton(IEventAggregator eventAggregator, ILeftNavButtonParameters<TView> parameters) : base(eventAggregator, parameters)
        {
        }
    }
}

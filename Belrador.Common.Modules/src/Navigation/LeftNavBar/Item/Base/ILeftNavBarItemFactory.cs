using Prism.Events;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base
{
    /// <summary>
    /// A left nav item definition that builds its run-time item.
    /// </summary>
    public interface ILeftNavBarItemFactory
    {
        LeftNavBarItemBase CreateLeftNavBarItem(IEventAggregator eventAggregator);
    }
}

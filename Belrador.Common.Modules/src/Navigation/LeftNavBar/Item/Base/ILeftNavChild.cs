using System;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base
{
    /// <summary>
    /// An item that can sit inside a container, which gives it the container's id.
    /// </summary>
    public interface ILeftNavChild
    {
        Guid ContainerId { get; }

        void SetContainerId(Guid id);
    }
}

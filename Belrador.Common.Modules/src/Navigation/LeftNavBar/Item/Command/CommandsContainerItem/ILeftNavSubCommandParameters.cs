/*
 * A command definition that sits inside a container, identified by the container's id.
 */
using System;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.Base;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.CommandsContainerItem
{
    public interface ILeftNavSubCommandParameters : ILeftNavCommandParameters
    {
        Guid ContainerId { get; }
    }
}

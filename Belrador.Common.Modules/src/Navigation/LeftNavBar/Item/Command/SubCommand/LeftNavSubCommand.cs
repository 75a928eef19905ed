/*
 * Sub-command item: a command item that also exposes its container's id, read on each call from
 * its ILeftNavSubCommandParameters.
 */
using System;

using Prism.Events;

using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.CommandsContainerItem;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.SubCommand
{
    public sealed class LeftNavSubCommand : LeftNavCommandBase, ILeftNavSubCommandParameters
    {
        public LeftNavSubCommand(IEventAggregator eventAggregator, ILeftNavSubCommandParameters parameters) : base(eventAggregator, parameters) { }

        public Guid ContainerId
        {
            get
            {
                return Parameters.ContainerId;
            }
        }

        /// <summary>
        /// Narrows the inherited Parameters with an as cast, giving null if the stored object is of
        /// another type.
        /// </summary>
        new ILeftNavSubCommandParameters Parameters
        {
            get
            {
                return base.Parameters as ILeftNavSubCommandParameters;
            }
        }
    }
}

/*
 * Parameters for a sub-command: a command item whose type defaults to SubCommand and which also
 * records the id of the container it belongs to. Through ILeftNavChild,
 * LeftNavItemContainerParameters calls SetContainerId with its own UniqueId when this object is
 * among its children. CreateLeftNavBarItem builds a LeftNavSubCommand, which reads ContainerId
 * back through these parameters.
 */
using System;
using System.Collections.Generic;

using Prism.Events;

using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.SubCommand;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.CommandsContainerItem
{
    public sealed class LeftNavSubCommandParameters : LeftNavCommandParametersBase, ILeftNavSubCommandParameters, ILeftNavChild
    {
        /// <summary>
        /// Neither constructor forwards a second header line, so sub-commands get a null
        /// headerLine2; typeOverride lets a caller file the item under another LeftNavItemType.
        /// </summary>
        public LeftNavSubCommandParameters(IEnumerable<Guid> navigationParentIds,
                                           int index,
                                           System.Windows.Input.ICommand command,
                                           String headerLine1,
                                           Object commandParameter     = null,
                                           bool hideOnCommandDisable   = false, 
                                           LeftNavItemType typeOverride = LeftNavItemType.SubCommand) : base(typeOverride, navigationParentIds, index, command, headerLine1, commandParameter, hideOnCommandDisable) { }

        public LeftNavSubCommandParameters(IEnumerable<Guid> navigationParentIds,
                                           int index,
                                           System.Windows.Input.ICommand command,
                                           String headerLine1,
                                           Common.Modules.HideBehavior.IHideBehaviorMonitor hideBehaviorMonitor,
                                           Object commandParameter       = null,
                                           bool hideOnCommandDisable     = false,
                                           LeftNavItemType typeOverride   = LeftNavItemType.SubCommand) : base(typeOverride, navigationParentIds, index, command, headerLine1, hideBehaviorMonitor, commandParameter, hideOnCommandDisable) { }

        /// <summary>
        /// Unset until a container assigns it; a later assignment replaces the earlier one.
        /// </summary>
        public Guid ContainerId
        {
            get;
            private set;
        }

        /// <summary>
        /// LeftNavSubCommand.ContainerId reads through its parameters on each call, so a
        /// SetContainerId made after the item is created is still seen.
        /// </summary>
        public override LeftNavBarItemBase CreateLeftNavBarItem(IEventAggregator eventAggregator)
        {
            return new LeftNavSubCommand(eventAggregator, this);
        }

        public void SetContainerId(Guid id)
        {
            ContainerId = id;
        }
    }
}

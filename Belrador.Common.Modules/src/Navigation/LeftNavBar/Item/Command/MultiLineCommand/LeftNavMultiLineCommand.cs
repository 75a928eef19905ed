/*
 * Multi-line command entry for the left bar. The item class adds nothing to LeftNavCommandBase.
 * The parameters class fixes the type to MultiLineCommand and makes the second header line a
 * required argument, which it forwards as the last argument of the base constructor.
 * CreateLeftNavBarItem pairs the two by building the item from this parameters object.
 */
using System;
using System.Collections.Generic;

using Prism.Events;

using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.Base;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.MultiLineCommand
{
    /// <summary>
    /// All visibility, command and parent-tracking behavior comes from LeftNavCommandBase and
    /// LeftNavBarItemBase.
    /// </summary>
    public sealed class LeftNavMultiLineCommand : LeftNavCommandBase
    {
        public LeftNavMultiLineCommand(IEventAggregator eventAggregator, ILeftNavCommandParameters parameters) : base(eventAggregator, parameters) { }
    }

    public sealed class LeftNavMultiLineCommandParameters : LeftNavCommandParametersBase
    {
        /// <summary>
        /// headerLine2 is required here, unlike in the single-line and sub-command parameters, and
        /// is passed after commandParameter and hideOnCommandDisable to match the base parameter
        /// order.
        /// </summary>
        public LeftNavMultiLineCommandParameters(IEnumerable<Guid> navigationParentIds,
                                                int index,
                                                System.Windows.Input.ICommand command,
                                                string headerLine1,
                                                string headerLine2,
                                                object commandParameter   = null,
                                                bool hideOnCommandDisable = false) : base(LeftNavItemType.MultiLineCommand, navigationParentIds, index, command, headerLine1, commandParameter, hideOnCommandDisable, headerLine2) { }

        public LeftNavMultiLineCommandParameters(IEnumerable<Guid> navigationParentIds,
                                                 int index,
                                                 System.Windows.Input.ICommand command,
                                                 string headerLine1,
                                                 string headerLine2,
                                                 Common.Modules.HideBehavior.IHideBehaviorMonitor hideBehaviorMonitor,
                                                 object commandParameter   = null,
                                                 bool hideOnCommandDisable = false) : base(LeftNavItemType.MultiLineCommand, navigationParentIds, index, command, headerLine1, hideBehaviorMonitor, commandParameter, hideOnCommandDisable, headerLine2) { }

        /// <summary>
        /// Returns a new LeftNavMultiLineCommand wired to this object as its parameters.
        /// </summary>
        public override LeftNavBarItemBase CreateLeftNavBarItem(IEventAggregator eventAggregator)
        {
            return new LeftNavMultiLineCommand(eventAggregator, this);
        }
    }
}

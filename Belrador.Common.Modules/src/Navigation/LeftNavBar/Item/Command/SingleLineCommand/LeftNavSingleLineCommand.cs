/*
 * Single-line command entry for the left bar: an item class that inherits everything from
 * LeftNavCommandBase, and a parameters class that fixes the type to SingleLineCommand. No second
 * header line is taken, so the base default of null applies. CreateLeftNavBarItem builds the item
 * from this parameters object, which the item then reads for its command settings and parent ids.
 */
using System;
using System.Collections.Generic;

using Prism.Events;

using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.Base;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.SingleLineCommand
{
    public sealed class LeftNavSingleLineCommand : LeftNavCommandBase
    {
        public LeftNavSingleLineCommand(IEventAggregator eventAggregator, ILeftNavCommandParameters parameters) : base(eventAggregator, parameters) {}
    }

    public sealed class LeftNavSingleLineCommandParameters : LeftNavCommandParametersBase
    {
        /// <summary>
        /// The two constructors differ only in the hide behavior monitor; commandParameter defaults
        /// to null and hideOnCommandDisable to false, so by default the command's CanExecute state
        /// does not hide the item.
        /// </summary>
        public LeftNavSingleLineCommandParameters(IEnumerable<Guid> navigationParentIds,
                                                  int index,
                                                  System.Windows.Input.ICommand command,
                                                  string headerLine1,
                                                  Object commandParameter   = null,
                                                  bool hideOnCommandDisable = false) : base(LeftNavItemType.SingleLineCommand, navigationParentIds, index, command, headerLine1, commandParameter, hideOnCommandDisable) { }

        public LeftNavSingleLineCommandParameters(IEnumerable<Guid> navigationParentIds,
                                                  int index,
                                                  System.Windows.Input.ICommand command,
                                                  string headerLine1,
                                                  Common.Modules.HideBehavior.IHideBehaviorMonitor hideBehaviorMonitor,
                                                  Object commandParameter   = null,
                                                  bool hideOnCommandDisable = false) : base(LeftNavItemType.SingleLineCommand, navigationParentIds, index, command, headerLine1, hideBehaviorMonitor, commandParameter, hideOnCommandDisable) { }

        /// <summary>
        /// Returns a new LeftNavSingleLineCommand wired to this object as its parameters.
        /// </summary>
        public override LeftNavBarItemBase CreateLeftNavBarItem(IEventAggregator eventAggregator)
        {
            return new LeftNavSingleLineCommand(eventAggregator, this);
        }
    }
}

/*
 * Adds the command settings shared by the single-line, multi-line and sub-command parameter types.
 * LeftNavCommandBase reads Command, CommandParameter and HideOnCommandDisable through its
 * Parameters property. When HideOnCommandDisable is true, it hides the item whenever
 * Command.CanExecute(CommandParameter) returns false. All three values are fixed at construction
 * by private setters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.MultiLineCommand;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.Base
{
    public abstract class LeftNavCommandParametersBase : LeftNavBarItemParametersBase, ILeftNavCommandParameters
    {
        /// <summary>
        /// headerLine2 is the last optional argument, so a positional caller that wants a second
        /// line must also pass commandParameter and hideOnCommandDisable, as the multi-line
        /// parameters do.
        /// </summary>
        public LeftNavCommandParametersBase(LeftNavItemType leftNavItemType,
                                            IEnumerable<Guid> navigationParentIds,
                                            int index,
                                            ICommand command,
                                            String headerLine1,
                                            Object commandParameter   = null,
                                            bool hideOnCommandDisable = false,
                                            String headerLine2        = null) : base(leftNavItemType, navigationParentIds, index, headerLine1, headerLine2)
        {
            this.Command = command;
            this.CommandParameter = commandParameter;
            this.HideOnCommandDisable = hideOnCommandDisable;
        }

        public LeftNavCommandParametersBase(LeftNavItemType leftNavItemType,
                                            IEnumerable<Guid> navigationParentIds,
                                            int index,
                                            ICommand command,
                                            String headerLine1,
                                            Common.Modules.HideBehavior.IHideBehaviorMonitor hideBehaviorMonitor,
                                            Object commandParameter   = null,
                                            bool hideOnCommandDisable = false,
                                            String headerLine2        = null) : base(leftNavItemType, navigationParentIds, index, headerLine1, hideBehaviorMonitor, headerLine2)
        {
            this.Command = command;
            this.CommandParameter = commandParameter;
            this.HideOnCommandDisable = hideOnCommandDisable;
        }

        public ICommand Command
        {
            get;
            private set;
        }

        /// <summary>
        /// Passed as the argument to Command.CanExecute by LeftNavCommandBase; null when omitted.
        /// </summary>
        public Object CommandParameter
        {
            get;
            private set;
        }

        /// <summary>
        /// LeftNavCommandBase reads this in its constructor to decide whether to subscribe to
        /// CanExecuteChanged at all.
        /// </summary>
        public bool HideOnCommandDisable
        {
            get;
            private set;
        }
    }
}

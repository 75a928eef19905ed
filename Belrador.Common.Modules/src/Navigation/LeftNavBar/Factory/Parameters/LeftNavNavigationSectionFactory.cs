/*
 * Hands out left nav item definitions for one section, all sharing one copy of the navigation
 * parent ids and numbered from a running counter. Each Create method takes the next index at the
 * moment it is called, so call order fixes index order: a container created after its children
 * gets a higher index than they do, while CreateFileLoadSaveContainer creates its container before
 * its two sub-commands. Overloads that take an IHideBehaviorMonitor pass it on to the matching
 * definition constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Belrador.Common.Modules.HideBehavior;
using Belrador.Common.Modules.Navigation.LeftNavBar.Button.Navigation;
using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.CommandsContainerItem;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.MultiLineCommand;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.SingleLineCommand;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.ItemContainer;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Separator;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Factory.Parameters
{
    /// <summary>
    /// Builds the left nav item definitions of one section: every item is shown under the same
    /// navigation parents and takes the next index, so items appear in the order they are created.
    /// </summary>
    public sealed class LeftNavNavigationSectionFactory<TView>
    {
        #region Fields

        /// <summary>
        /// Copied once in the constructor, so later changes to the caller's sequence do not reach
        /// the items; every definition receives this same list instance.
        /// </summary>
        private readonly List<Guid> _NavigationParentIds;

        /// <summary>
        /// The index the next definition gets; only NextIndex reads and advances it.
        /// </summary>
        private int _Index;

        #endregion Fields

        #region Constructors

        public LeftNavNavigationSectionFactory(IEnumerable<Guid> navigationParentIds, int startingIndex = 0)
        {
            // A null sequence throws here, before any definition is built.
            _NavigationParentIds = new List<Guid>(navigationParentIds ?? throw new ArgumentNullException(nameof(navigationParentIds)));
            _Index = startingIndex;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// A "FILE" container holding a load and a save sub-command.
        /// </summary>
        public LeftNavItemContainerParameters CreateFileLoadSaveContainer(ICommand loadCommand, ICommand saveCommand, string loadHeader, string saveHeader)
        {
            // Created before the sub-commands, so with the counter at 5 the container takes 5, the
            // load command 6 and the save command 7.
            var container = CreateItemContainer("FILE");

            container.AddChildren(new List<ILeftNavBarItemParameters>
            {
                CreateTouchSubCommand(loadCommand, loadHeader),
                CreateTouchSubCommand(saveCommand, saveHeader)
            });

            return container;
        }

        public LeftNavItemContainerParameters CreateItemContainer(string header, IEnumerable<ILeftNavBarItemParameters> children = null, ICommand commandToMonitorForDisable = null, bool hideOnCommandDisable = false)
        {
            // children may be null; any children passed in took their indexes when they were
            // created, so they sort before this container.
            return new LeftNavItemContainerParameters(_NavigationParentIds, NextIndex(), header, children, commandToMonitorForDisable, hideOnCommandDisable);
        }

        public LeftNavItemContainerParameters CreateItemContainer(string header, IHideBehaviorMonitor hideBehaviorMonitor, IEnumerable<ILeftNavBarItemParameters> children = null, ICommand commandToMonitorForDisable = null, bool hideOnCommandDisable = false)
        {
            return new LeftNavItemContainerParameters(_NavigationParentIds, NextIndex(), header, hideBehaviorMonitor, children, commandToMonitorForDisable, hideOnCommandDisable);
        }

        public LeftNavMultiLineCommandParameters CreateMultiLineCommand(ICommand command, string headerLine1, string headerLine2)
        {
            return new LeftNavMultiLineCommandParameters(_NavigationParentIds, NextIndex(), command, headerLine1, headerLine2);
        }

        /// <summary>
        /// A navigation button; isDefault selects it when none of its group is selected.
        /// </summary>
        public LeftNavNavigationParameters<TView> CreateNavigation(TView navigatesTo, Guid groupId, string header, bool canToggle = false, string headerLine2 = null, bool isDefault = false)
        {
            // The group id arrives as a non-null Guid, so the definition never gets the
            // constructor's null default.
            return new LeftNavNavigationParameters<TView>(_NavigationParentIds, navigatesTo, NextIndex(), header, groupId, canToggle, headerLine2, isDefault);
        }

        public LeftNavNavigationParameters<TView> CreateNavigation(TView navigatesTo, Guid groupId, string header, IHideBehaviorMonitor hideBehaviorMonitor, bool canToggle = false, string headerLine2 = null, bool isDefault = false)
        {
            return new LeftNavNavigationParameters<TView>(_NavigationParentIds, navigatesTo, NextIndex(), header, hideBehaviorMonitor, groupId, canToggle, headerLine2, isDefault);
        }

        public LeftNavBarSeparatorParameters CreateNormalSeparator(IHideBehaviorMonitor hideBehaviorMonitor = null)
        {
            // A null monitor selects the constructor without one; NextIndex runs in only one
            // branch, so either way exactly one index is used.
            return hideBehaviorMonitor == null
                ? new LeftNavBarSeparatorParameters(_NavigationParentIds, NextIndex())
                : new LeftNavBarSeparatorParameters(_NavigationParentIds, NextIndex(), hideBehaviorMonitor);
        }

        public LeftNavSingleLineCommandParameters CreateSingleLineCommand(ICommand command, string header, object commandParameter = null)
        {
            return new LeftNavSingleLineCommandParameters(_NavigationParentIds, NextIndex(), command, header, commandParameter);
        }

        public LeftNavSingleLineCommandParameters CreateSingleLineCommand(ICommand command, string header, IHideBehaviorMonitor hideBehaviorMonitor, object commandParameter = null)
        {
            return new LeftNavSingleLineCommandParameters(_NavigationParentIds, NextIndex(), command, header, hideBehaviorMonitor, commandParameter);
        }

        /// <summary>
        /// A separator between the sub-commands of a container; the container marks it as its child.
        /// </summary>
        public LeftNavBarSeparatorParameters CreateSubCommandSeparator()
        {
            // Builds the same definition as CreateNormalSeparator() called without a monitor.
            return new LeftNavBarSeparatorParameters(_NavigationParentIds, NextIndex());
        }

        public LeftNavSubCommandParameters CreateTouchSubCommand(ICommand command, string header, object commandParameter = null)
        {
            // typeOverride marks the item TouchSubCommand, the kind the style selector uses to
            // pick its style instead of the plain sub-command's.
            return new LeftNavSubCommandParameters(_NavigationParentIds, NextIndex(), command, header, commandParameter, typeOverride: LeftNavItemType.TouchSubCommand);
        }

        public LeftNavSubCommandParameters CreateTouchSubCommand(ICommand command, string header, IHideBehaviorMonitor hideBehaviorMonitor, object commandParameter = null)
        {
            return new LeftNavSubCommandParameters(_NavigationParentIds, NextIndex(), command, header, hideBehaviorMonitor, commandParameter, typeOverride: LeftNavItemType.TouchSubCommand);
        }

        private int NextIndex()
        {
            // Post-increment returns the current value and then advances, so the first definition
            // gets startingIndex. Because the index is evaluated as an argument before the
            // constructor runs, a constructor that throws still uses up an index.
            return _Index++;
        }

        #endregion Methods
    }
}

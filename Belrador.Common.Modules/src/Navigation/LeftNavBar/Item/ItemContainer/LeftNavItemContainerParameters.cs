/*
 * Parameters for a left-bar item that groups other items. It keeps the child parameter objects,
 * records whether any exist, and stamps its own UniqueId into each child that implements
 * ILeftNavChild so that child knows its container. The same stamping runs in both constructors and
 * both AddChildren overloads. It also stores a command to monitor and a hide flag, and
 * CreateLeftNavBarItem builds a LeftNavBarItemContainer from it.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Prism.Events;

using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.Base;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.ItemContainer
{
    public sealed class LeftNavItemContainerParameters : LeftNavBarItemParametersBase, ILeftNavItemContainerParameters
    {
        #region Constructors

        /// <summary>
        /// The base constructor runs before this body, so UniqueId is already available when
        /// children are stamped. Example: with children of types LeftNavSubCommandParameters and
        /// LeftNavMultiLineCommandParameters, only the first implements ILeftNavChild, so only it
        /// receives the container id.
        /// </summary>
        public LeftNavItemContainerParameters(IEnumerable<Guid> navigationParentIds, int index, string headerLine1, IEnumerable<ILeftNavBarItemParameters> children = null, System.Windows.Input.ICommand commandToMonitorForDisable = null, bool hideOnCommandDisable = false) : base(LeftNavItemType.ItemContainer, navigationParentIds, index, headerLine1)
        {
            Children = children;
            // Null and an empty sequence both give HasChildren false and skip the stamping.
            HasChildren = children != null && children.Any();

            if (HasChildren)
            {
                // Passing the unique Id to any ILeftNavChild children so they watch for changes in Navigation Parents of container
                Children.OfType<ILeftNavChild>().ToList().ForEach(child => child.SetContainerId(UniqueId));
            }

            CommandToMonitorForDisable = commandToMonitorForDisable;
            HideOnCommandDisable       = hideOnCommandDisable;
        }

        /// <summary>
        /// Same as the first constructor, except that a hide behavior monitor is forwarded to the
        /// base.
        /// </summary>
        public LeftNavItemContainerParameters(IEnumerable<Guid> navigationParentIds, int index, string headerLine1, Common.Modules.HideBehavior.IHideBehaviorMonitor hideBehaviorMonitor, IEnumerable<ILeftNavBarItemParameters> children = null, System.Windows.Input.ICommand commandToMonitorForDisable = null, bool hideOnCommandDisable = false) : base(LeftNavItemType.ItemContainer, navigationParentIds, index, headerLine1, hideBehaviorMonitor)
        {
            Children = children;
            HasChildren = children != null && children.Any();

            if (HasChildren)
            {
                // Passing the unique Id to any ILeftNavChild children so they watch for changes in Navigation Parents of container
                Children.OfType<ILeftNavChild>().ToList().ForEach(child => child.SetContainerId(UniqueId));
            }

            CommandToMonitorForDisable = commandToMonitorForDisable;
            HideOnCommandDisable       = hideOnCommandDisable;
        }

        #endregion Constructors

        #region Public Properties

        public IEnumerable<ILeftNavBarItemParameters> Children
        {
            get;
            private set;
        }

        /// <summary>
        /// Only stored; nothing in this class reads it, so its effect depends on the item built
        /// from these parameters.
        /// </summary>
        public System.Windows.Input.ICommand CommandToMonitorForDisable
        {
            get;
            private set;
        }

        public bool HasChildren
        {
            get;
            private set;
        }

        public bool HideOnCommandDisable
        {
            get;
            private set;
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Replaces rather than appends: the previous Children are dropped, though children stamped
        /// earlier keep this container's id.
        /// </summary>
        public void AddChildren(IEnumerable<ILeftNavBarItemParameters> children)
        {
            Children    = children;
            HasChildren = children != null && children.Any();

            if (HasChildren)
            {
                // Passing the unique Id to any ILeftNavChild children so they watch for changes in Navigation Parents of container
                Children.OfType<ILeftNavChild>().ToList().ForEach(child => child.SetContainerId(UniqueId));
            }
        }

        /// <summary>
        /// A null child still leaves Children as a one-element list holding null, while HasChildren
        /// is false and no stamping happens.
        /// </summary>
        public void AddChildren(ILeftNavBarItemParameters child)
        {
            Children    = new List<ILeftNavBarItemParameters> { child };
            HasChildren = child != null;

            if (HasChildren)
            {
                // Passing the unique Id to any ILeftNavChild children so they watch for changes in Navigation Parents of container
                Children.OfType<ILeftNavChild>().ToList().ForEach(q => q.SetContainerId(UniqueId));
            }
        }

        public override LeftNavBarItemBase CreateLeftNavBarItem(IEventAggregator eventAggregator)
        {
            return new LeftNavBarItemContainer(eventAggregator, this);
        }

        #endregion Public Methods
    }
}

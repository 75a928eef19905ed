/*
 * Describes a separator for the left navigation bar. It fixes the item type to Separator, passes
 * an empty string for the base's text argument and can optionally carry a hide monitor. It creates
 * a LeftNavBarSeparator that reads back from this same object.
 */
using Belrador.Common.Modules.HideBehavior;
using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Prism.Events;
using System;
using System.Collections.Generic;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Separator
{
    public sealed class LeftNavBarSeparatorParameters : LeftNavBarItemParametersBase, ILeftNavBarSeparatorParameters, ILeftNavChild
    {
        #region Constructors
        public LeftNavBarSeparatorParameters(IEnumerable<Guid> navigationParentIds, int index) : base(LeftNavItemType.Separator, navigationParentIds, index, string.Empty)
        {
        }
        public LeftNavBarSeparatorParameters(IEnumerable<Guid> navigationParentIds, int index, IHideBehaviorMonitor hideBehaviorMonitor) : base(LeftNavItemType.Separator, navigationParentIds, index, string.Empty, hideBehaviorMonitor)
        {
        }
        #endregion

        #region Public Properties
        public Guid ContainerId { get; private set; }

        public bool IsChild { get; private set; }
        #endregion

        #region Public Methods
        public override LeftNavBarItemBase CreateLeftNavBarItem(IEventAggregator eventAggregator)
        {
            return new LeftNavBarSeparator(eventAggregator, this);
        }

        /// <summary>
        /// Until this is called, ContainerId keeps its default and IsChild is false; the call sets
        /// both together, and a later call replaces the id.
        /// </summary>
        public void SetContainerId(Guid id)
        {
            ContainerId = id;
            IsChild = true;
        }
        #endregion
    }
}

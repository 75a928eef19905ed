/*
 * Describes a spacer for the left navigation bar, fixing the item type to Spacer and passing an
 * empty string for the base's text argument, with or without a hide monitor.
 */
using Belrador.Common.Modules.HideBehavior;
using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Prism.Events;
using System;
using System.Collections.Generic;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Spacer
{
    public sealed class LeftNavBarSpacerParameters : LeftNavBarItemParametersBase, ILeftNavBarSpacerParameters
    {
        #region Constructors
        public LeftNavBarSpacerParameters(IEnumerable<Guid> navigationParentIds, int index) : base(LeftNavItemType.Spacer, navigationParentIds, index, string.Empty)
        {
        }

        public LeftNavBarSpacerParameters(IEnumerable<Guid> navigationParentIds, int index, IHideBehaviorMonitor hideBehaviorMonitor) : base(LeftNavItemType.Spacer, navigationParentIds, index, string.Empty, hideBehaviorMonitor)
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Each call builds a new LeftNavBarSpacer that keeps this object as its parameters.
        /// </summary>
        public override LeftNavBarItemBase CreateLeftNavBarItem(IEventAggregator eventAggregator)
        {
            return new LeftNavBarSpacer(eventAggregator, this);
        }
        #endregion
    }
}

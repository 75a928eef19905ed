/*
 * Describes a left nav button that navigates to a view, and builds that button; both constructors
 * fix its item type to Navigation.
 */
using System;
using System.Collections.Generic;
using Belrador.Common.Modules.HideBehavior;
using Belrador.Common.Modules.Navigation.LeftNavBar.Button.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Prism.Events;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Button.Navigation
{
    /// <summary>
    /// Definition of a left nav button that navigates to a view.
    /// </summary>
    public sealed class LeftNavNavigationParameters<TView> : LeftNavButtonParametersBase<TView>
    {
        /// <summary>
        /// groupId is optional here, but the section factory passes a Guid on every call, so its
        /// definitions never get the null default.
        /// </summary>
        public LeftNavNavigationParameters(IEnumerable<Guid> navigationParentIds, TView navigatesTo, int index, string headerLine1,
            Guid? groupId = null, bool canToggle = false, string headerLine2 = null, bool isSelectedByDefault = false)
            : base(LeftNavItemType.Navigation, navigationParentIds, navigatesTo, index, headerLine1, groupId, canToggle, headerLine2, isSelectedByDefault)
        {
        }

        /// <summary>
        /// Same as the constructor above, plus a monitor whose hidden flag can hide the button.
        /// </summary>
        public LeftNavNavigationParameters(IEnumerable<Guid> navigationParentIds, TView navigatesTo, int index, string headerLine1, IHideBehaviorMonitor hideBehaviorMonitor,
            Guid? groupId = null, bool canToggle = false, string headerLine2 = null, bool isSelectedByDefault = false)
            : base(LeftNavItemType.Navigation, navigationParentIds, navigatesTo, index, headerLine1, hideBehaviorMonitor, groupId, canToggle, headerLine2, isSelectedByDefault)
        {
        }

        /// <summary>
        /// Each call builds a new button and hands it these parameters, so every button built from
        /// one definition shares its settings.
        /// </summary>
        public override LeftNavBarItemBase CreateLeftNavBarItem(IEventAggregator eventAggregator)
        {
            return new LeftNavNavigationButton<TView>(eventAggregator, this);
        }
    }
}

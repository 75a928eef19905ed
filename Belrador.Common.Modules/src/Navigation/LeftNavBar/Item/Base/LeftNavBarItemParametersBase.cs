/*
 * Base for the parameter objects of left-bar items. It fixes the bar type to the left bar, draws a
 * fresh id from GlobalGuidPool for each instance, and stores the item type and the ids of the
 * navigation parents. Subclasses implement CreateLeftNavBarItem to build the matching item from
 * themselves.
 */
using System;
using System.Collections.Generic;

using Prism.Events;

using Belrador.Common.Modules.Navigation.Enums;
using Belrador.Common.Modules.Navigation.Utils;
using Belrador.Common.Modules.Navigation.Item.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base
{
    public abstract class LeftNavBarItemParametersBase : NavBarItemParametersBase, ILeftNavBarItemParameters, ILeftNavBarItemFactory
    {
        /// <summary>
        /// Factory step: each subclass returns a new item and passes this object as its parameters,
        /// and the item's properties read their values back from it.
        /// </summary>
        public abstract LeftNavBarItemBase CreateLeftNavBarItem(IEventAggregator eventAggregator);

        /// <summary>
        /// The two constructors differ only in whether a hide behavior monitor is forwarded;
        /// navigationParentIds is stored as given, null included.
        /// </summary>
        public LeftNavBarItemParametersBase(LeftNavItemType leftNavItemType,
                                            IEnumerable<Guid> navigationParentIds,
                                            int index,
                                            String headerLine1,
                                            String headerLine2 = null) : base(NavBarType.LeftNav, GlobalGuidPool.Instance.GetNextUniqueGuid(), index, headerLine1, headerLine2)
        {
            LeftNavItemType       = leftNavItemType;
            NavigationParentIds      = navigationParentIds;
        }

        public LeftNavBarItemParametersBase(LeftNavItemType leftNavItemType,
                                            IEnumerable<Guid> navigationParentIds,
                                            int index,
                                            String headerLine1,
                                            Common.Modules.HideBehavior.IHideBehaviorMonitor hideBehaviorMonitor,
                                            String headerLine2 = null) : base(NavBarType.LeftNav, GlobalGuidPool.Instance.GetNextUniqueGuid(), index, headerLine1, hideBehaviorMonitor, headerLine2)
        {
            LeftNavItemType       = leftNavItemType;
            NavigationParentIds      = navigationParentIds;
        }

        public LeftNavItemType LeftNavItemType
        {
            get;
            private set;
        }

        public IEnumerable<Guid> NavigationParentIds
        {
            get;
            private set;
        }
    }
}

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Button.Base {
    using Belrador.Common.Modules.HideBehavior;
    using Belrador.Common.Modules.Navigation.Button.Base;
    using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;
    using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
    using System;
    using System.Collections.Generic;

    public abstract class LeftNavButtonParametersBase<TView> : LeftNavBarItemParametersBase, ILeftNavButtonParameters<TView> {
        #region Constructors

        public LeftNavButtonParametersBase(LeftNavItemType leftNavItemType, IEnumerable<Guid> navigationParentIds, TView navigatesTo, int index, string headerLine1,
            Guid? groupId = null, bool canToggle = false, string headerLine2 = null, bool isSelectedByDefault = false) : base(leftNavItemType, navigationParentIds, index, headerLine1, headerLine2) {
            NavigatesTo = navigatesTo;
            // Without a group id GroupId is Guid.Empty and HasGroup is false; HasGroup, not the
            // Guid value, tells whether a group was supplied.
            GroupId = groupId ?? default;
            // Passing Guid.Empty explicitly still counts as having a group, because only null
            // clears HasGroup.
            HasGroup = groupId != null;
            CanToggle = canToggle;
            IsSelectedByDefault = isSelectedByDefault;
        }

        /// <summary>
        /// Constructor - Allows the user to supply a hide behavior monitor to determine visibility instead of <see cref="INavBarItemParameters.IsVisible"/>.    
        /// </summary>
        public LeftNavButtonParametersBase(LeftNavItemType leftNavItemType, IEnumerable<Guid> navigationParentIds, TView navigatesTo, int index, string headerLine1, IHideBehaviorMonitor hideBehaviorMonitor,
            Guid? groupId = null, bool canToggle = false, string headerLine2 = null, bool isSelectedByDefault = false) : base(leftNavItemType, navigationParentIds, index, headerLine1, hideBehaviorMonitor, headerLine2) {
            NavigatesTo = navigatesTo;
            GroupId = groupId ?? default;
            HasGroup = groupId != null;
            CanToggle = canToggle;
            IsSelectedByDefault = isSelectedByDefault;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// If set to true, a selected button within the same group can be deselected <para/>
        /// If set to false, cannot deselect a selected button <para/>
        /// NOTE: Can only become deselected if another button within the same group becomes selected
        /// </summary>
        public bool CanToggle { get; private set; }

        public Guid GroupId { get; private set; }

        public bool HasGroup { get; private set; }

        /// <summary>
        /// If set to true, is the default selected item on navigation IF NO OTHER ITEMS are set to visible AND within the same group/>
        /// </summary>
        public bool IsSelectedByDefault { get; private set; }

        public TView NavigatesTo { get; private set; }

        #endregion Properties
    }
}

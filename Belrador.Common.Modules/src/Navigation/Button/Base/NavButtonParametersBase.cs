namespace Belrador.Common.Modules.Navigation.Button.Base {
    using Belrador.Common.Modules.HideBehavior;
    using Belrador.Common.Modules.Navigation.Item.Base;
    using Belrador.Common.Modules.Navigation.Enums;
    using System;

    public abstract class NavButtonParametersBase<TView> : NavBarItemParametersBase, INavButtonParameters<TView> {
        #region Constructors

        /// <summary>
        /// This variant has no group or toggle settings; grouping comes only from SetButtonGroup.
        /// </summary>
        public NavButtonParametersBase(NavBarType navBar, Guid uniqueId, TView navigatesTo, int index, string headerLine1, string headerLine2 = null, bool isSelectedByDefault = false) : base(navBar, uniqueId, index, headerLine1, headerLine2) {
            NavigatesTo = navigatesTo;
            IsSelectedByDefault = isSelectedByDefault;
        }

        /// <summary>
        /// Constructor - Allows the user to supply a hide behavior monitor to determine visibility instead of <see cref="INavBarItemParameters.IsVisible"/>.    
        /// </summary>
        public NavButtonParametersBase(NavBarType navBar, Guid uniqueId, TView navigatesTo, int index, string headerLine1, IHideBehaviorMonitor hideBehaviorMonitor, string headerLine2 = null, bool isSelectedByDefault = false) : base(navBar, uniqueId, index, headerLine1, hideBehaviorMonitor, headerLine2) {
            NavigatesTo = navigatesTo;
            IsSelectedByDefault = isSelectedByDefault;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// If set to true, is the default selected item on navigation IF NO OTHER ITEMS are set to visible AND within the same group/>
        /// </summary>
        public bool IsSelectedByDefault { get; private set; }

        public TView NavigatesTo { get; private set; }

        #endregion Properties
    }
}

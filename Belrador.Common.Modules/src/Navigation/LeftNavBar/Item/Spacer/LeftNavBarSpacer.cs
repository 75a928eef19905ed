/*
 * A spacer item in the left navigation bar that adds nothing to the base item: its constructor
 * only forwards the event aggregator and parameters, and its visibility-change hook does nothing.
 */
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Prism.Events;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Spacer
{
    public sealed class LeftNavBarSpacer : LeftNavBarItemBase, ILeftNavBarSpacerParameters
    {
        #region Constructors
        public LeftNavBarSpacer(IEventAggregator eventAggregator, ILeftNavBarSpacerParameters parameters) : base(eventAggregator, parameters)
        {
        }
        #endregion

        #region Protected Methods
        protected override void OnIsVisibleChanged()
        {
        }
        #endregion

        #region Private Properties
        private ILeftNavBarSpacerParameters Parameters => base.Parameters as ILeftNavBarSpacerParameters;
        #endregion
    }
}

/*
 * A separator item in the left navigation bar with no state of its own; it exposes ContainerId and
 * IsChild by reading them from its parameters object.
 */
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Prism.Events;
using System;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Separator
{
    public sealed class LeftNavBarSeparator : LeftNavBarItemBase, ILeftNavBarSeparatorParameters
    {
        #region Constructors

        public LeftNavBarSeparator(IEventAggregator eventAggregator, ILeftNavBarSeparatorParameters parameters) : base(eventAggregator, parameters)
        {
        }

        #endregion

        #region Public Properties

        public Guid ContainerId => Parameters.ContainerId;

        public bool IsChild => Parameters.IsChild;

        #endregion

        #region Protected Methods

        protected override void OnIsVisibleChanged()
        {
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// An as cast: this is null, and the two properties above throw, if the base's parameters
        /// object is not separator parameters.
        /// </summary>
        private ILeftNavBarSeparatorParameters Parameters => base.Parameters as ILeftNavBarSeparatorParameters;

        #endregion
    }
}

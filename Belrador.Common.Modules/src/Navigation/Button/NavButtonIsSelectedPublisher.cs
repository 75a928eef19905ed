/*
 * Publishes NavButtonIsSelectedEvent for one button, stamping each payload with the Guid given at
 * construction.
 */
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;
using System.Runtime.CompilerServices;

namespace Belrador.Common.Modules.Navigation.Button {
    internal sealed class NavButtonIsSelectedPublisher : GenericPubBindableBase<NavButtonIsSelectedEvent, NavButtonIsSelectedEventArgs, bool, Guid> {
        #region Fields

        private Guid _UniqueId;

        #endregion Fields

        #region Constructors

        internal NavButtonIsSelectedPublisher(IEventAggregator eventAggregator, Guid uniqueId) : base(eventAggregator) {
            _UniqueId = uniqueId;
        }

        #endregion Constructors

        #region Methods

        internal void RaiseIsSelected(bool value) {
            // The property name passed along is nameof(RaiseIsSelected), not "IsSelected".
            RaiseOnPropertyChanged(value, nameof(RaiseIsSelected));
        }

        protected override NavButtonIsSelectedEventArgs CreateEventArgs(bool value, Guid filter, [CallerMemberName] string propertyName = null, object sender = null) {
            // The filter argument is ignored in favour of _UniqueId, so payloads built here always
            // name the owning button regardless of what the caller supplies.
            return new NavButtonIsSelectedEventArgs(value, _UniqueId, propertyName, sender);
        }

        #endregion Methods
    }
}

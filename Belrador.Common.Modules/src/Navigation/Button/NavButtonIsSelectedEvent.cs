/*
 * Defines the Prism event that carries a button's selection state. Its payload holds the new bool
 * value and the publishing button's Guid as the filter, which lets listeners discard events from
 * other buttons.
 */
using Belrador.MVVM.Events;
using Prism.Events;
using System;

namespace Belrador.Common.Modules.Navigation.Button {
    public sealed class NavButtonIsSelectedEvent : PubSubEvent<NavButtonIsSelectedEventArgs> {
        #region Constructors

        public NavButtonIsSelectedEvent() { }

        #endregion Constructors
    }

    public sealed class NavButtonIsSelectedEventArgs : GenericChangedEventArgs<bool, Guid> {
        #region Constructors

        public NavButtonIsSelectedEventArgs() { }

        public NavButtonIsSelectedEventArgs(bool value, Guid uniqueId, string propertyName = null, object sender = null) : base(value, uniqueId, propertyName, sender) { }

        #endregion Constructors
    }
}

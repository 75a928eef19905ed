/*
 * Creates an INavButton that mirrors the button with the given id, backed by a NavButtonSubscriber
 * that listens for that id's selection events.
 */
using Prism.Events;
using System;

namespace Belrador.Common.Modules.Navigation.Button {
    public static class INavButtonFactory {
        #region Methods

        public static INavButton Create(IEventAggregator eventAggregator, Guid uniqueId) {
            return new NavButtonSubscriber(eventAggregator, uniqueId);
        }

        #endregion Methods
    }
}

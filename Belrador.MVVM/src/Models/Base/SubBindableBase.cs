/*
 * Subscribes to PropertyChangedEvent when constructed and hands each published argument to the
 * subclass's OnChangeCallBack; Dispose unsubscribes the same callback.
 */
using Belrador.MVVM.Events;
using Prism.Events;
using System.Reflection;
using System;

namespace Belrador.MVVM.Models.Base
{
    public abstract class SubBindableBase : EventAggregatorBindableBase, IDisposable
    {
        private bool _Disposed;

        protected SubscriptionToken SubscriptionToken { get; private set; }

        public SubBindableBase(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            // This virtual call runs before any derived constructor body, so an override of
            // SubscribeToEventAggregator cannot rely on fields that body sets.
            SubscribeToEventAggregator();
        }

        protected virtual void SubscribeToEventAggregator()
        {
            if (EventAggregator != null)
            { 
                // Prism's default options apply, so the callback runs on the publisher's thread.
                SubscriptionToken = EventAggregator
                    .GetEvent<PropertyChangedEvent>()
                    .Subscribe(OnChangeCallBack);
            }
        }

        protected abstract void OnChangeCallBack(PropertyChangedEventArgs e);

        protected virtual void UnsubscribeFromEventAggregator()
        {
            if (EventAggregator != null)
            {
                // Removes the subscription by matching the callback delegate rather than by
                // SubscriptionToken.
                EventAggregator
                    .GetEvent<PropertyChangedEvent>()
                    .Unsubscribe(OnChangeCallBack);
            }
        }

        #region IDisposable Implementation
        ~SubBindableBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            if (disposing)
            {
                // Only an explicit Dispose unsubscribes; the finalizer path just marks the object
                // disposed.
                UnsubscribeFromEventAggregator();
            }

            _Disposed = true;
        }
        #endregion
    }
}

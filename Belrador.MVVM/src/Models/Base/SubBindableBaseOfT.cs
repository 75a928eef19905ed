/*
 * Generic counterpart of SubBindableBase that subscribes OnChangeCallBack to any TEvent, by
 * default on a background thread and right in the constructor. Passing autoSubscribe as false
 * defers this so a subclass can call SubscribeToEventAggregator itself. Dispose removes the
 * subscription through its token.
 */
using Prism.Events;
using System;
using System.Reflection;

namespace Belrador.MVVM.Models.Base
{
    public abstract class SubBindableBase<TEvent, TEventArgs> : EventAggregatorBindableBase, IDisposable
        where TEvent : PubSubEvent<TEventArgs>, new()
        where TEventArgs : EventArgs, new()
    {
        private bool _Disposed;

        protected SubscriptionToken SubscriptionToken { get; private set; }

        public SubBindableBase(IEventAggregator eventAggregator, bool autoSubscribe = true)
            :
            this(eventAggregator, ThreadOption.BackgroundThread, autoSubscribe)
        { }

        /// <summary>
        /// With autoSubscribe true, the virtual subscribe runs before the derived constructor body.
        /// </summary>
        public SubBindableBase(IEventAggregator eventAggregator, ThreadOption threadOption, bool autoSubscribe = true) : base(eventAggregator)
        {
            if (autoSubscribe)
            {
                SubscribeToEventAggregator(threadOption);
            }
        }

        protected virtual void SubscribeToEventAggregator(ThreadOption threadOption = ThreadOption.BackgroundThread)
        {
            if (EventAggregator != null)
            {
                // The token replaces any earlier one, and it is what
                // UnsubscribeFromEventAggregator later removes.
                SubscriptionToken = EventAggregator
                .GetEvent<TEvent>()
                .Subscribe(OnChangeCallBack, threadOption);
            }
        }

        protected abstract void OnChangeCallBack(TEventArgs e);

        protected virtual void UnsubscribeFromEventAggregator()
        {
            // Nothing happens if no subscription was made, for example with autoSubscribe false
            // and no later call.
            if (EventAggregator != null && SubscriptionToken != null)
            {
                EventAggregator.GetEvent<TEvent>().Unsubscribe(SubscriptionToken);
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

            // The finalizer path skips unsubscribing.
            if (disposing)
            {
                UnsubscribeFromEventAggregator();
            }

            _Disposed = true;
        }
        #endregion
    }
}

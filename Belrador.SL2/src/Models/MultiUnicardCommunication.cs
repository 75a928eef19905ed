/*
 * Folds the communication state of several unicards into one: the combined state is true only when
 * at least one unicard was added and all of them report communicating. Every added unicard's
 * CommunicationChanged is subscribed; a change from any of them raises this object's own
 * CommunicationChanged with the combined state and a UTC time stamp, then publishes a
 * MultiUnicardCommunicationEvent that lists each board's state. Dispose unsubscribes from every
 * unicard and drops the list.
 */
using Belrador.Common.Communication;
using Belrador.MVVM.Models.Base;
using Belrador.SL2.Interfaces;
using Belrador.SLX.Events;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Belrador.SL2.Models
{
    internal class MultiUnicardCommunication : EventAggregatorBase, ICommunication, INotifyCommunicationChanged
    {
        private bool _Disposed;
        private List<IUnicardCommunicationEvents> _Unicards = new List<IUnicardCommunicationEvents>();

        public MultiUnicardCommunication(IEventAggregator eventAggregator) : base(eventAggregator)
        { }

        public bool IsCommunicating => GetIsCommunicating();        

        /// <summary>
        /// Adding the same unicard twice lists it twice and subscribes twice, so each of its
        /// changes runs UpdateCommunication twice.
        /// </summary>
        public void Add(IUnicardCommunicationEvents unicard)
        {
            if (unicard is null)
            {
                throw new ArgumentNullException();
            }

            _Unicards.Add(unicard);

            unicard.CommunicationChanged += Unicard_CommunicationChanged;
        }

        /// <summary>
        /// The handler's arguments are ignored; the combined state is recomputed from every
        /// unicard.
        /// </summary>
        private void Unicard_CommunicationChanged(bool isCommunicating, DateTimeOffset timeStamp)
        {
            UpdateCommunication();
        }

        private void UpdateCommunication()
        {
            RaiseCommunicationChanged();
            PublishCommunication();
        }

        private bool GetIsCommunicating()
        {
            // Without this check, All on an empty list would return true.
            if (!_Unicards.Any())
            {
                return false;
            }
            return _Unicards.All(q => q.IsCommunicating);
        }

        private void PublishCommunication()
        {
            // With no aggregator or no unicards nothing is published, although
            // CommunicationChanged has still been raised just before.
            if (EventAggregator == null)
            {
                return;
            }
            if (!_Unicards.Any())
            {
                return;
            }

            var unicards = new List<UnicardCommunicationEventArgs>();

            foreach (var unicard in _Unicards)
            {
                unicards.Add(new UnicardCommunicationEventArgs(unicard.IsCommunicating, unicard.BoardNumber, "UnicardCommunication", "UnicardCommunication"));
            }

            // IsCommunicating is recomputed here from the unicards' current states.
            EventAggregator.GetEvent<MultiUnicardCommunicationEvent>().Publish(new MultiUnicardCommunicationEventArgs(IsCommunicating, unicards));
        }

        private void UnsubscribeFromCommunicationChangedEvent()
        {
            if (!_Unicards.Any())
            {
                return;
            }
            foreach (var unicard in _Unicards)
            {
                unicard.CommunicationChanged -= Unicard_CommunicationChanged;
            }
        }

        #region IRefreshable Implementation

        public void Refresh() => PublishCommunication();

        #endregion

        #region INotifyCommunicationChanged Implementation

        /// <summary>
        /// The explicit interface event forwards to the internal event, so both kinds of subscriber
        /// share one invocation list.
        /// </summary>
        event Action<bool, DateTimeOffset> INotifyCommunicationChanged.CommunicationChanged
        {
            add
            {
                CommunicationChanged += value;
            }
            remove
            {
                CommunicationChanged -= value;
            }
        }

        internal event Action<bool, DateTimeOffset> CommunicationChanged;

        private void RaiseCommunicationChanged()
        {
            CommunicationChanged?.Invoke(IsCommunicating, DateTimeOffset.UtcNow);
        }

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// The finalizer path skips unsubscribing because the unicards are managed objects; it only
        /// clears the reference.
        /// </summary>
        ~MultiUnicardCommunication()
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
            // The flag makes a repeated Dispose call a no-op.
            if (_Disposed)
            {
                return;
            }
            if (disposing)
            {
                UnsubscribeFromCommunicationChangedEvent();
                _Unicards.Clear();
            }
            _Unicards = null;
            _Disposed = true;
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Belrador.Common.Communication;
using Belrador.MVVM.ViewModels.Base;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels
{
    /// <summary>
    /// Combines several communication listeners into one indicator and re-raises their changes as a
    /// single event.
    /// </summary>
    public sealed class AggregatedIsCommunicatingViewModel : BelradorViewModelBase, ICommunicationListener, IDisposable
    {
        #region Private Fields

        private readonly List<ICommunicationListener> _Listeners;
        private bool _Disposed;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Aggregated IsCommunicating Communication Listener
        /// </summary>
        public AggregatedIsCommunicatingViewModel()
        {
            _Listeners = new List<ICommunicationListener>();
        }

        public AggregatedIsCommunicatingViewModel(IEnumerable<ICommunicationListener> listeners)
        {
            // At design time _Listeners stays null, so IsCommunicating and disposal fail on an
            // instance built this way.
            if (IsDesignTime)
            {
                return;
            }

            // Copies the sequence, so listeners added to the source later are never subscribed; a
            // null sequence throws here.
            _Listeners = new List<ICommunicationListener>(listeners);

            SubscribeToEvents();
        }

        #endregion Public Constructors

        #region Public Events

        /// <summary>
        /// Event raised when Communication IsCommunicating ot changed for any listener.
        /// </summary>
        public event Action<bool, DateTimeOffset> CommunicationChanged;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Specifies whether communication is happening.
        /// </summary>
        public bool IsCommunicating
        {
            get
            {
                // True only when there is a listener and every listener is communicating; with no
                // listeners it is false.
                return _Listeners.Count > 0 && _Listeners.All(x => x.IsCommunicating);
            }
        }

        #endregion Public Properties

        #region Private Methods

        private void SubscribeToEvents()
        {
            foreach (ICommunicationListener listener in _Listeners)
            {
                listener.CommunicationChanged += CommunicationListener_CommunicationChanged;
            }
        }

        private void UnsubscribeFromEvents()
        {
            foreach (ICommunicationListener listener in _Listeners)
            {
                listener.CommunicationChanged -= CommunicationListener_CommunicationChanged;
            }
        }

        /// <summary>
        /// The listener's own value is ignored; the combined state is recomputed and sent with that
        /// listener's timestamp.
        /// </summary>
        private void CommunicationListener_CommunicationChanged(bool value, DateTimeOffset timestamp)
        {
            CommunicationChanged?.Invoke(IsCommunicating, timestamp);
        }

        #endregion Private Methods

        #region Finalizer & IDisposable impl

        /// <summary>
        /// Finalizes an instance of the <see cref="AggregatedIsCommunicatingViewModel"/> class releases unmanaged resources.
        /// </summary>
        ~AggregatedIsCommunicatingViewModel()
        {
            Dispose(false);
        }

        /// <summary>
        /// Implements IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        ///   <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        private void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            if (disposing)
            {
                // Unsubscribing happens only on an explicit Dispose, because the listeners are
                // managed objects.
                UnsubscribeFromEvents();
            }

            _Disposed = true;
        }

        #endregion Finalizer & IDisposable impl
    }
}

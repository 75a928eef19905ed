/*
 * Combines data-processed and data-received state across several unicards. Each added unicard gets
 * a per-board flag, and its DataProcessed event marks that board done. Once every flag is set,
 * UpdateDataEvents raises this object's own events, publishes summary events through the event
 * aggregator, and clears the flags for the next round. Publishing happens only after
 * EnableDataEventBroadcasts, while the DataProcessed and DataReceived events fire either way.
 * Dispose detaches from the unicards and drops the list, after which both aggregate properties
 * return false.
 */
using Belrador.MVVM.Models.Base;
using Belrador.SL2.Interfaces;
using Belrador.SLX.Events;
using Belrador.SLX.Events.Handlers;
using Prism.Events;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrador.SL2.Models
{
    internal class MultiUnicardDataEvents : EventAggregatorBase, INotifyDataProcessed, INotifyDataReceived, IDataProcessed, IDataReceived
    {
        /// <summary>
        /// Gates only the two Publish methods. It starts false, so nothing reaches the aggregator
        /// until EnableDataEventBroadcasts is called.
        /// </summary>
        private bool _EnableBroadcasts;
        private bool _Disposed;
        private List<IUnicardDataEvents> _Unicards = new List<IUnicardDataEvents>();
        /// <summary>
        /// Per-round completion flags keyed by board number. A flag is set when that board's
        /// DataProcessed fires, and all flags are cleared after a full round.
        /// </summary>
        private Dictionary<byte, bool> _UnicardsProcessedByBoardNumber = new Dictionary<byte, bool>();

        public MultiUnicardDataEvents(IEventAggregator eventAggregator) :
            base(eventAggregator)
        {
        }

        public void Add(IUnicardDataEvents unicard)
        {
            if (unicard == null)
            {
                throw new ArgumentNullException();
            }

            _Unicards.Add(unicard);
            // Board numbers must be unique: adding a second unicard with an already used board
            // number makes Dictionary.Add throw ArgumentException here.
            _UnicardsProcessedByBoardNumber.Add(unicard.BoardNumber, false);
            unicard.DataProcessed += Unicard_DataProcessed;
        }

        /// <summary>
        /// Gets a value indicating whether all of the data has been processed by all connected unicards.
        /// </summary>
        public bool IsDataProcessed { get { return GetIsDataProcessed(); } }

        /// <summary>
        /// Gets a value indicating whether the data has been received for all connected unicards.
        /// </summary>
        public bool IsDataReceived { get { return GetIsDataReceived(); } }

        internal void EnableDataEventBroadcasts()
        {
            _EnableBroadcasts = true;
        }

        internal void DisableDataEventBroadcasts()
        {
            _EnableBroadcasts = false;
        }

        /// <summary>
        /// Publishes the current state on demand without waiting for a full round. It has no effect
        /// while broadcasts are disabled.
        /// </summary>
        public void Refresh()
        {
            PublishDataProcessed();
            PublishDataReceived();
        }

        private bool GetIsDataProcessed()
        {
            if (_Unicards == null)
            {
                return false;
            }
            // All on an empty list returns true, so with no unicards added the aggregate reports
            // processed. Only after Dispose, when the list is null, does this return false.
            return _Unicards.All(q => q.IsDataProcessed);
        }

        private bool GetIsDataReceived()
        {
            if (_Unicards == null)
            {
                return false;
            }
            return _Unicards.All(q => q.IsDataReceived);
        }

        private void PublishDataProcessed()
        {
            if (!_EnableBroadcasts)
            {
                return;
            }

            if (EventAggregator == null) { return; }
            if (_Unicards == null) { return; }

            var dataProcessedEventArgs = new List<DataProcessedEventArgs>();
            foreach (var item in _Unicards)
            {
                // One entry per unicard, in the order they were added, built from that unicard's
                // own flag. The overall flag published next to them is the All over the same list.
                dataProcessedEventArgs.Add(new DataProcessedEventArgs(item.IsDataProcessed, item.BoardNumber, "DataProcessed", "DataProcessed"));
            }

            EventAggregator.GetEvent<MultiUnicardDataProcessedEvent>().Publish(new MultiUnicardDataProcessedEventArgs(IsDataProcessed, dataProcessedEventArgs));
        }

        private void PublishDataReceived()
        {
            if (!_EnableBroadcasts)
            {
                return;
            }

            if (EventAggregator == null) { return; }
            if (_Unicards == null) { return; }

            var dataReceivedEventArgs = new List<DataReceivedEventArgs>();
            foreach (var item in _Unicards)
            {
                dataReceivedEventArgs.Add(new DataReceivedEventArgs(item.IsDataReceived, item.BoardNumber, "DataReceived", "DataReceived"));
            }
            EventAggregator.GetEvent<MultiUnicardDataReceivedEvent>().Publish(new MultiUnicardDataReceivedEventArgs(IsDataReceived, dataReceivedEventArgs));
        }

        /// <summary>
        /// Clears every listed board's flag so the next round waits for all boards again.
        /// </summary>
        private void ResetUnicardsProcessed()
        {
            if (_Unicards == null)
            {
                return;
            }
            foreach (var item in _Unicards)
            {
                if (_UnicardsProcessedByBoardNumber.ContainsKey(item.BoardNumber))
                {
                    _UnicardsProcessedByBoardNumber[item.BoardNumber] = false;
                }
            }
        }

        /// <summary>
        /// Handles each unicard's DataProcessed. Example: with boards 1 and 2 added, a call from
        /// board 1 sets only its own flag. A second call from board 1 changes nothing. The call
        /// from board 2 completes the table and triggers UpdateDataEvents.
        /// </summary>
        private void Unicard_DataProcessed(object sender, DateTime timeStamp)
        {
            // Senders that are not IUnicardDataEvents are ignored.
            var unicard = sender as IUnicardDataEvents;
            if (unicard == null)
            {
                return;
            }

            var allProcessed = false;
            _UnicardsProcessedByBoardNumber[unicard.BoardNumber] = true;
            if (_UnicardsProcessedByBoardNumber.Values.All(q => q == true))
            {
                allProcessed = true;
            }

            if (allProcessed)
            {
                UpdateDataEvents();       
            }
        }

        private void UnsubscribeFromDataEvents()
        {
            if (_Unicards == null)
            {
                return;
            }
            foreach (var item in _Unicards)
            {
                item.DataProcessed -= Unicard_DataProcessed;
            }
        }

        /// <summary>
        /// Steps, in order. DataReceived is raised only if every unicard reports received, but the
        /// received state is published every round. DataProcessed is raised and published
        /// unconditionally, since every board has just reported. The flags are reset last, after
        /// all notifications.
        /// </summary>
        private void UpdateDataEvents()
        {
            if (IsDataReceived)
            {
                RaiseDataReceived();
            }
            PublishDataReceived();

            RaiseDataProcessed();
            PublishDataProcessed();

            ResetUnicardsProcessed();
        }

        /// <summary>
        /// Explicit interface events forward to the internal events, so subscribers through the
        /// interface and inside the assembly share one handler list.
        /// </summary>
        event DataProcessedEventHandler INotifyDataProcessed.DataProcessed
        {
            add
            {
                DataProcessed += value;
            }
            remove
            {
                DataProcessed -= value;
            }
        }
        event DataReceivedEventHandler INotifyDataReceived.DataReceived
        {
            add
            {
                DataReceived += value;
            }
            remove
            {
                DataReceived -= value;
            }
        }

        internal event DataProcessedEventHandler DataProcessed;


        internal event DataReceivedEventHandler DataReceived;

        private void RaiseDataProcessed()
        {
            // Handlers receive this aggregate as the sender and the local time at which the event
            // was raised.
            DataProcessed?.Invoke(this, DateTime.Now);
        }

        private void RaiseDataReceived()
        {
            DataReceived?.Invoke(this, DateTime.Now);
        }
        /// <summary>
        /// Following the standard dispose pattern, the finalizer passes false, which skips
        /// detaching from the unicards and only nulls the list.
        /// </summary>
        ~MultiUnicardDataEvents()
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
            // Makes repeated Dispose calls no-ops.
            if (_Disposed)
            {
                return;
            }

            if (disposing)
            {
                // Detaching stops the unicards from calling back into this object once it is
                // disposed.
                UnsubscribeFromDataEvents();

                _Unicards.Clear();
            }

            _Unicards = null;
            _Disposed = true;
        }

    }
}

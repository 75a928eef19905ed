/*
 * Mirrors the whole system log for subscribers. It holds one SystemLogItemSub per channel, plus
 * the intake pump voltage and the two reboot times. The voltage follows
 * IntakePumpAmbientVoltageChangedEvent through OnChangeCallBack. The channel values are updated by
 * the child mirrors, and each child's PropertyChanged is raised again here under the name
 * "channel:Property", so one listener sees every change. The reboot times change only in the
 * constructor that copies an initial log. Dispose detaches from the children and disposes them
 * before it calls the base.
 */
using System;
using System.ComponentModel;
using Belrador.MVVM.ViewModels;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Prism.Events;

namespace Norlanex.Modules.SystemLog.Models.Sub
{
    public sealed class SystemLogSub : SubViewModelBase<IntakePumpAmbientVoltageChangedEvent,
        IntakePumpAmbientVoltageChangedEventArgs>, ISystemLog
    {
        #region Fields

        #region IDisposable Support

        /// <summary>
        /// Passed on to both child mirrors, so the whole mirror drops replays together.
        /// </summary>
        private readonly bool _IgnoreRepublishEvents;
        private double _IntakePumpAmbientVoltage;
        private readonly bool _IsReady;
        private bool _IsSubscribed;
        private DateTime _LastReBootTime;
        private DateTime _ReBootTime;
        private bool _Disposed; // To detect redundant calls

        #endregion IDisposable Support

        #endregion Fields

        #region Constructors

        internal SystemLogSub(IEventAggregator eventAggregator, bool ignoreRepublishEvents = false)
            : base(eventAggregator, true)
        {
            // Channel One and Channel Two are fixed, one child each.
            CH1SystemLog = new SystemLogItemSub(eventAggregator, Channel.One, ignoreRepublishEvents);
            CH2SystemLog = new SystemLogItemSub(eventAggregator, Channel.Two, ignoreRepublishEvents);
            _IgnoreRepublishEvents = ignoreRepublishEvents;
            // Must follow creating the children, because it attaches to whatever CH1SystemLog and
            // CH2SystemLog hold at this point.
            SubscribeToPropertyChangedEvents();
            _IsReady = true;
        }

        /// <summary>
        /// Starts from initial's values, the reboot times included, which no event carries.
        /// Throws if initial or either of its channel entries is null.
        /// </summary>
        internal SystemLogSub(IEventAggregator eventAggregator, ISystemLog initial,
            bool ignoreRepublishEvents = false)
            : base(eventAggregator, true)
        {
            CH1SystemLog = new SystemLogItemSub(eventAggregator, initial.CH1SystemLog, ignoreRepublishEvents);
            CH2SystemLog = new SystemLogItemSub(eventAggregator, initial.CH2SystemLog, ignoreRepublishEvents);
            // Only a starting value; voltage events replace it later.
            IntakePumpAmbientVoltage = initial.IntakePumpAmbientVoltage;
            LastReBootTime = initial.LastReBootTime;
            ReBootTime = initial.ReBootTime;
            _IgnoreRepublishEvents = ignoreRepublishEvents;
            SubscribeToPropertyChangedEvents();
            _IsReady = true;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Set to null by Dispose.
        /// </summary>
        public SystemLogItemSub CH1SystemLog { get; private set; }

        public SystemLogItemSub CH2SystemLog { get; private set; }

        public double IntakePumpAmbientVoltage
        {
            get { return _IntakePumpAmbientVoltage; }
            private set { SetProperty(ref _IntakePumpAmbientVoltage, value); }
        }

        public DateTime LastReBootTime
        {
            get { return _LastReBootTime; }
            private set { SetProperty(ref _LastReBootTime, value); }
        }

        public DateTime ReBootTime
        {
            get { return _ReBootTime; }
            private set { SetProperty(ref _ReBootTime, value); }
        }

        /// <summary>
        /// The explicit interface members return the same concrete children.
        /// </summary>
        ISystemLogItem ISystemLog.CH1SystemLog { get { return CH1SystemLog; } }

        ISystemLogItem ISystemLog.CH2SystemLog { get { return CH2SystemLog; } }

        #region Protected Methods

        protected override void OnChangeCallBack(IntakePumpAmbientVoltageChangedEventArgs e)
        {
            #region Code Security

            if (!_IsReady)
            {
                return;
            }

            if (_IgnoreRepublishEvents && GetIsRepublishEvent(e.Sender))
            {
                return;
            }

            #endregion Code Security -->

            // No filter or channel check applies here: any accepted event's value is taken.
            IntakePumpAmbientVoltage = e.Value;
        }

        #endregion Protected Methods

        #endregion Properties

        #region Methods

        private bool GetIsRepublishEvent(object sender)
        {
            if (sender != null)
            {
                if (sender.ToString() == "Republish")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Subscribes to property changed events.
        /// </summary>
        private void SubscribeToPropertyChangedEvents()
        {
            // _IsSubscribed keeps repeated calls from changing anything.
            if (_IsSubscribed)
                return;

            if (CH1SystemLog != null)
            {
                CH1SystemLog.PropertyChanged -= SystemLogItem_PropertyChanged;
                CH1SystemLog.PropertyChanged += SystemLogItem_PropertyChanged;
            }

            if (CH2SystemLog != null)
            {
                CH2SystemLog.PropertyChanged -= SystemLogItem_PropertyChanged;
                CH2SystemLog.PropertyChanged += SystemLogItem_PropertyChanged;
            }

            _IsSubscribed = true;
        }

        private void SystemLogItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SystemLogItemSub underLyingProperty = sender as SystemLogItemSub;
            // Only senders of type SystemLogItemSub are relayed.
            if (underLyingProperty == null)
            {
                return;
            }

            // Example: a TotalLitersFlowed change on the Channel.One child raises a change named
            // after Channel.One's display name followed by ":TotalLitersFlowed".
            RaisePropertyChanged($"{underLyingProperty.Channel.GetDisplayName()}:{e.PropertyName}");
        }

        /// <summary>
        /// Unsubscribes to property changed events.
        /// </summary>
        private void UnsubscribeToPropertyChangedEvents()
        {
            if (!_IsSubscribed)
                return;

            if (CH1SystemLog != null)
            {
                CH1SystemLog.PropertyChanged -= SystemLogItem_PropertyChanged;
            }

            if (CH2SystemLog != null)
            {
                CH2SystemLog.PropertyChanged -= SystemLogItem_PropertyChanged;
            }

            _IsSubscribed = false;
        }

        #region IDisposable Support

        protected override void Dispose(bool disposing)
        {
            if (_Disposed == false)
            {
                if (disposing)
                {
                    // The handlers are detached before the children are disposed, so no relayed
                    // change fires during teardown.
                    UnsubscribeToPropertyChangedEvents();

                    if (CH1SystemLog != null)
                    {
                        CH1SystemLog.Dispose();
                    }

                    if (CH2SystemLog != null)
                    {
                        CH2SystemLog.Dispose();
                    }
                }

                CH1SystemLog = null;
                CH2SystemLog = null;
                _Disposed = true;
            }

            // The base Dispose runs on every call, even when this instance was already disposed.
            base.Dispose(disposing);
        }

        #endregion IDisposable Support

        #endregion Methods
    }
}

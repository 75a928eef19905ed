/*
 * Keeps a mirror of one channel's log item, filled from SystemLogItemEvents instead of from the
 * model itself. OnChangeCallBack receives each event's args and drops them while the object is not
 * ready, when they are replays that this instance ignores, or when they belong to another channel.
 * It then writes the value into the property of the same name by reflection. The setters are
 * private, so only the constructors and this callback change the state.
 */
using System;
using System.Reflection;
using Belrador.Logging;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Prism.Events;

namespace Norlanex.Modules.SystemLog.Models.Sub
{
    public sealed class SystemLogItemSub : SubViewModelBase<SystemLogItemEvent, SystemLogItemEventArgs>, ISystemLogItem
    {
        #region Fields

        private Channel _Channel;
        private readonly string _Filter;
        /// <summary>
        /// When true, events whose sender is "Republish" are dropped.
        /// </summary>
        private readonly bool _IgnoreRepublishEvents;
        /// <summary>
        /// Set as each constructor's last step; the callback ignores every event until then.
        /// </summary>
        private readonly bool _IsReady;
        private SampleRunType _LastSampleRunType;
        private DateTime _LastSampleStartTime;
        private readonly Type _SubModelType;
        private double _TotalLitersFlowed;
        private bool _WasSampling;

        #endregion Fields

        #region Constructors

        
        internal SystemLogItemSub(IEventAggregator eventAggregator, Channel channel, bool ignoreRepublishEvents = false)
            : base(eventAggregator, true)
        {
            // Initialize from parameters
            Channel = channel;
            // The same display-name filter the publish control attaches to its events, so only
            // this channel's events match.
            _Filter = Channel.GetDisplayName();
            _IgnoreRepublishEvents = ignoreRepublishEvents;

            _SubModelType = GetType();
            _IsReady = true;
        }


        /// <summary>
        /// Starts from initial's values; initial must not be null.
        /// </summary>
        internal SystemLogItemSub(IEventAggregator eventAggregator, ISystemLogItem initial,
            bool ignoreRepublishEvents = false) : base(eventAggregator, true)
        {
            // Initialize from parameters
            Channel = initial.Channel;
            _Filter = initial.Channel.GetDisplayName();
            LastSampleRunType = initial.LastSampleRunType;
            LastSampleStartTime = initial.LastSampleStartTime;
            TotalLitersFlowed = initial.TotalLitersFlowed;
            WasSampling = initial.WasSampling;
            _IgnoreRepublishEvents = ignoreRepublishEvents;

            _SubModelType = GetType();
            _IsReady = true;
        }

        /// <summary>
        /// Called with a concrete EventAggregator and a Channel, overload resolution picks this
        /// constructor, which leaves _IgnoreRepublishEvents false.
        /// </summary>
        internal SystemLogItemSub(EventAggregator eventAggregator, Channel channel)
            : base(eventAggregator, true)
        {
            // Initialize from parameters
            Channel = channel;
            _Filter = Channel.GetDisplayName();

            _SubModelType = GetType();
            _IsReady = true;
        }

        #endregion Constructors

        #region Properties

        public Channel Channel
        {
            get { return _Channel; }
            // Plain assignment, so changing Channel raises no change notification.
            private set { _Channel = value; }
        }

        public SampleRunType LastSampleRunType
        {
            get { return _LastSampleRunType; }
            private set { SetProperty(ref _LastSampleRunType, value); }
        }

        public DateTime LastSampleStartTime
        {
            get { return _LastSampleStartTime; }
            private set { SetProperty(ref _LastSampleStartTime, value); }
        }

        public double TotalLitersFlowed
        {
            get { return _TotalLitersFlowed; }
            private set { SetProperty(ref _TotalLitersFlowed, value); }
        }

        public bool WasSampling
        {
            get { return _WasSampling; }
            private set { SetProperty(ref _WasSampling, value); }
        }

        #region Protected Methods

        protected override void OnChangeCallBack(SystemLogItemEventArgs e)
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

            // Example: the Channel.One mirror ignores an event whose filter is Channel.Two's
            // display name, and it ignores any event with a blank filter.
            if (string.IsNullOrWhiteSpace(e.Filter) || _Filter != e.Filter)
            {
                return;
            }

            #endregion Code Security -->

            try
            {
                // Names without a public property on this type are skipped.
                PropertyInfo info = _SubModelType.GetProperty(e.PropertyName);

                // CanWrite is true for the private setters here, so reflection can set them.
                if (info != null && info.CanWrite)
                {
                    // A value of the wrong type throws; the catch logs it. A successful set goes
                    // through SetProperty, and SystemLogSub relays the resulting change.
                    info.SetValue(this, e.Value);
                }
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Paths.Current.Logs, ex, "");
            }
        }

        #endregion Protected Methods

        #endregion Properties

        #region Methods

        /// <summary>
        /// Only an exact "Republish" string form counts; a null sender is a live event.
        /// </summary>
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

        #endregion Methods
    }
}

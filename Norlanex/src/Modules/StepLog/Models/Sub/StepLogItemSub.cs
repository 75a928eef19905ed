/*
 * Read-only mirror of one channel's step log item, fed from the event aggregator. It subscribes to
 * StepLogItemEvent on a background thread and drops events whose filter is not its channel's
 * display name. For the rest, it writes the carried value into the property of the same name by
 * reflection. Property changes, and so PropertyChanged, therefore happen on that background
 * thread.
 */
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Prism.Events;
using System;
using System.Reflection;

namespace Norlanex.Modules.StepLog.Models.Sub
{
    public sealed class StepLogItemSub : SubViewModelBase<StepLogItemEvent, StepLogItemEventArgs>, IStepLogItem
    {
        #region Constructors

        internal StepLogItemSub(IEventAggregator eventAggregator, Channel channel)
            : base(eventAggregator, false)
        {
            Channel = channel;
            _Filter = channel.GetDisplayName();
            _SubModelType = this.GetType();
            // Subscribing comes last, after the filter and type are set, so even the first event
            // is matched against the right channel.
            SubscribeToEventAggregator(ThreadOption.BackgroundThread);
        }

        #endregion Constructors

        #region IStepLogItem Interface

        #region Properties

        public int CalibratedStepPosition
        {
            get { return _CalibratedStepPosition; }
            private set { SetProperty(ref _CalibratedStepPosition, value); }
        }

        public Channel Channel
        {
            get { return _Channel; }
            private set { SetProperty(ref _Channel, value); }
        }

        public int CurrentStepPosition
        {
            get { return _CurrentStepPosition; }
            private set { SetProperty(ref _CurrentStepPosition, value); }
        }

        public DateTime LastLoggedTimeStamp
        {
            get { return _LastLoggedTimeStamp; }
            private set { SetProperty(ref _LastLoggedTimeStamp, value); }
        }

        public int PositiveOffStepPosition
        {
            get { return _PositiveOffStepPosition; }
            private set { SetProperty(ref _PositiveOffStepPosition, value); }
        }

        #endregion Properties

        #region PublicExecutes

        /// <summary>
        /// Example: an event whose filter equals this channel's display name, with property name
        /// CurrentStepPosition and boxed value 5, sets CurrentStepPosition to 5. An event for the
        /// other channel, or one with a blank filter, is ignored.
        /// </summary>
        protected override void OnChangeCallBack(StepLogItemEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(e.Filter) || _Filter != e.Filter)
                return;

            // A value of the wrong type, or any other reflection failure, is dropped silently and
            // leaves the property unchanged.
            try
            {
                // The private setters count as writable and are reached through reflection. A name
                // with no property here, such as FlowRateBenchMarkAdded, yields null and is
                // skipped.
                PropertyInfo prop = _SubModelType.GetProperty(e.PropertyName);

                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(this, e.Value);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion PublicExecutes

        #endregion IStepLogItem Interface

        #region Fields

        private int _CalibratedStepPosition;
        private Channel _Channel;
        private int _CurrentStepPosition;
        private readonly string _Filter;
        private DateTime _LastLoggedTimeStamp;
        private int _PositiveOffStepPosition;
        private readonly Type _SubModelType;

        #endregion Fields
    }
}

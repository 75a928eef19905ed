/*
 * Works out when one channel's next auto-sample is due from its configured start time and
 * interval, and publishes the result as NextAutoSampleTime. It recomputes whenever the interval,
 * its unit, the start time or the enabled flag changes. It also recomputes on request, and callers
 * can ask either for the current due time or for the one after it.
 */
using System;

using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.ViewModels.Channel;

using Belrador.MVVM.Models.Base;

using Prism.Events;
using Prism.Mvvm;

namespace Norlanex.Infrastructure.Utils.AutoSample
{
    internal sealed class AutoSampleScheduler : EventAggregatorBindableBase
    {
        private readonly ChannelConfigurationSub _ChannelConfiguration;
        private DateTime? _NextAutoSampleTime;

        internal AutoSampleScheduler(IEventAggregator eventAggregator, IChannelConfiguration chConfiguration)
            : base(eventAggregator)
        {
            // Wraps the configuration in its own ChannelConfigurationSub and listens to that
            // wrapper, not to the configuration passed in.
            _ChannelConfiguration = new ChannelConfigurationSub(base.EventAggregator, chConfiguration.Channel, chConfiguration);

            _ChannelConfiguration.PropertyChanged += _ChannelConfiguration_PropertyChanged;
        }

        internal DateTime? NextAutoSampleTime
        {
            get { return _NextAutoSampleTime; }
            // SetProperty raises PropertyChanged only when the value changes, and that event is
            // what prompts the run helper to reschedule.
            private set { SetProperty(ref _NextAutoSampleTime, value); }
        }

        internal void UpdateCurrentAutoSampleTime()
        {
            FindNextAutoSampleTime();
        }

        internal void UpdateNextAutoSampleTime()
        {
            FindNextAutoSampleTime(true);
        }

        private void _ChannelConfiguration_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Prism.Mvvm.PropertySupport.ExtractPropertyName(() => _ChannelConfiguration.AutoSampleIntervalDuration)
            || e.PropertyName == Prism.Mvvm.PropertySupport.ExtractPropertyName(() => _ChannelConfiguration.AutoSampleIntervalUnitOfTime)
            || e.PropertyName == Prism.Mvvm.PropertySupport.ExtractPropertyName(() => _ChannelConfiguration.AutoSampleStartTime)
            || e.PropertyName == Prism.Mvvm.PropertySupport.ExtractPropertyName(() => _ChannelConfiguration.IsAutoSampleIntervalEnabled))
            {
                FindNextAutoSampleTime();
            }
        }

        private void FindNextAutoSampleTime(bool discardCurrentTime = false)
        {
            // Null when disabled, when the duration is zero or negative, or when no start time is
            // set.
            if (GetCanAutoSampleBeScheduled(_ChannelConfiguration) == false)
            {
                NextAutoSampleTime = null;
                return;
            }

            TimeSpan timeSpan = _ChannelConfiguration.GetAutoSampleIntervalAsTimeSpan();

            DateTime nextTime = _ChannelConfiguration.AutoSampleStartTime;

            // A start time still in the future is used as is. A past one advances by whole
            // intervals to the first time not before now; for example, start 08:00, interval 2 h
            // and now 13:15 give 14:00. The loop ends only because each added span is positive.
            if (nextTime < DateTime.Now)
            {
                while (DateTime.Now > nextTime) 
                { 
                    nextTime = nextTime.Add(timeSpan); 
                }
            }

            if(discardCurrentTime == true)
            {
                // Skips one interval only when the computed time equals the one already published;
                // with 14:00 already published, the result becomes 16:00.
                if (NextAutoSampleTime == nextTime)
                {
                    nextTime = nextTime.Add(timeSpan);
                }
            }

            NextAutoSampleTime = nextTime;
        }
        internal bool IsAutoSampleEnabled
        {
            // Reads only the enabled flag, so this can be true while NextAutoSampleTime is null.
            get { return _ChannelConfiguration.IsAutoSampleIntervalEnabled; }
        }

        private bool GetCanAutoSampleBeScheduled(IChannelConfiguration channelConfiguration)
        {
            if (channelConfiguration.IsAutoSampleIntervalEnabled == false) { return false; }
            if (channelConfiguration.AutoSampleIntervalDuration <= 0) { return false; }
            if (channelConfiguration.AutoSampleStartTime == DateTime.MinValue) { return false; }
            return true;
        }
    }
}

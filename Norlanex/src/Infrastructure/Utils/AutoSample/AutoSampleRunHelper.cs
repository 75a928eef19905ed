/*
 * Keeps one channel's sequence list stocked with a timed auto-sample run. Callers poll
 * GetIsAutoSampleDue, which checks at most every 30 seconds whether an auto-sample item can run.
 * Callers also call ScheduleNextRun, which stamps the first runnable item with the scheduler's
 * next time and advances the scheduler. Any property change on the scheduler triggers
 * ForceNewSchedule, which either schedules a new run or restamps the existing one, and clears
 * auto-sample items once the feature is disabled. AutoSampleEvent messages for this channel set
 * _CurrentAction, and while it reads Scheduled no further run is scheduled.
 */
using System;
using System.Diagnostics;

using Belrador.Common.Utils;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Sequence.Models;
using Norlanex.Modules.Sequence.ViewModels;

using Belrador.MVVM.Models.Base;

using Prism.Events;

namespace Norlanex.Infrastructure.Utils.AutoSample
{
    internal sealed class AutoSampleRunHelper : EventAggregatorBindableBase
    {
        private const double CHECK_INTERVAL_SECS = 30.0;
        private const double SCHEDULE_BUFFER_MINUTES = 2.0;
        
        /// <summary>
        /// Started in the constructor, so the first real check comes 30 s after creation.
        /// </summary>
        private readonly BelradorStopwatch _AutoSampleCheckTimer = new BelradorStopwatch();
        private readonly Channel _Channel;
        private AutoSampleAction _CurrentAction;
        private bool _IsRestamping;
        /// <summary>
        /// Channel display name used to pick this channel's AutoSampleEvent messages out of those
        /// for all channels.
        /// </summary>
        private readonly string _Filter;
        private readonly AutoSampleScheduler _Scheduler;
        private readonly SequenceViewModel _SequenceViewModel;

        internal AutoSampleRunHelper(IEventAggregator eventAggregator, IChannelConfiguration chConfiguration, SequenceViewModel sequenceViewModel)
            : base(eventAggregator)
        {
            _Channel = chConfiguration.Channel;
            _Filter = _Channel.GetDisplayName();

            _Scheduler = new AutoSampleScheduler(eventAggregator, chConfiguration);
            _SequenceViewModel = sequenceViewModel;

            _AutoSampleCheckTimer.Start();

            SubscribeToAutoSampleActionChanged();

            _Scheduler.PropertyChanged += _Scheduler_PropertyChanged;
            // Clears auto-sample runs left in the sequence when the feature starts out disabled.
            if (_Scheduler.IsAutoSampleEnabled == false)
            {
                ClearAllAutoSampleScheduledRuns();
            }
        }

        internal bool GetIsAutoSampleDue(bool enableContinousSampling)
        {
            // Example: a call at 10 s returns false without touching the timer. A call at 31 s
            // restarts the timer and queries the sequence, so rapid polling costs at most one
            // query per 30 s.
            if (_AutoSampleCheckTimer.Elapsed.TotalSeconds < CHECK_INTERVAL_SECS) { return false; }
            _AutoSampleCheckTimer.Restart();
            if (GetIsAutoSampleItemScheduledAndCanRun(enableContinousSampling)) { return true; }
            return false;
        }

        internal bool GetIsAutoSampleItemScheduledAndCanRun(bool enableContinousSampling)
        {
            if (_SequenceViewModel.GetIsAnyItemAnAutoSampleRunAndCanRun(_Channel, enableContinousSampling)) { return true; }
            return false;
        }

        internal void ScheduleNextRun(bool enableContinousSampling)
        {
            if (GetCanAutoSampleBeScheduled(enableContinousSampling) == false) { return; }
            // GetCanAutoSampleBeScheduled has already confirmed that some item can run, though
            // ScheduleAutoSampleRun still ignores a null item.
            SequenceItem sequenceItem = _SequenceViewModel.GetFirstItemThatCanRun(_Channel, enableContinousSampling);
            ScheduleAutoSampleRun(sequenceItem);
            _Scheduler.UpdateNextAutoSampleTime();
        }

        private void _Scheduler_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ForceNewSchedule(false);

            if (_Scheduler.IsAutoSampleEnabled == false)
            {
                ClearAllAutoSampleScheduledRuns();
            }
        }

        private void ClearAllAutoSampleScheduledRuns()
        {
            if (_SequenceViewModel.GetIsAnyItemAnAutoSampleRun(_Channel) == false) { return; }

            do
            {
                SequenceItem sequenceItem = _SequenceViewModel.GetFirstAutoSampleItem(_Channel);

                // Stops at the first item that can't be cleared, leaving it and any later
                // auto-sample items in place.
                if (sequenceItem.CanClear() == false) { break; }

                sequenceItem.Clear();

            } while (_SequenceViewModel.GetIsAnyItemAnAutoSampleRun(_Channel) == true);

        }

        private void ForceNewSchedule(bool enableContinousSampling)
        {
            // With no runnable auto-sample item, the change is used to schedule a fresh run;
            // otherwise the existing run is restamped below.
            if (_SequenceViewModel.GetIsAnyItemAnAutoSampleRunAndCanRun(_Channel, enableContinousSampling) == false)
            {
                ScheduleNextRun(enableContinousSampling);
                return;
            }

            if (_Scheduler.IsAutoSampleEnabled == false) { return; }

            // Restamping moves NextAutoSampleTime, whose change calls back here; the nested call
            // returns, so the restamp runs once.
            if (_IsRestamping) { return; }
            _IsRestamping = true;
            try
            {
                SequenceItem sequenceItem = _SequenceViewModel.GetFirstAutoSampleItemThatCanRun(_Channel, enableContinousSampling);
                ScheduleAutoSampleRun(sequenceItem);
            }
            finally
            {
                _IsRestamping = false;
            }
        }

        private bool GetCanAutoSampleBeScheduled(bool enableContinousSampling)
        {
            if (_Scheduler.IsAutoSampleEnabled == false) { return false; }
            // A scheduled run blocks another until an AutoSampleEvent for this channel replaces
            // the action.
            if (_CurrentAction == AutoSampleAction.Scheduled) { return false; }
            if (_SequenceViewModel.GetCanAnyItemRun(_Channel, enableContinousSampling) == false) { return false; }
            // An item already marked as a runnable auto-sample run also blocks scheduling, so a
            // second one isn't added while the first can still run.
            if (_SequenceViewModel.GetIsAnyItemAnAutoSampleRunAndCanRun(_Channel, enableContinousSampling) == true) { return false; }
            return true;
        }

        private bool GetHasAutoSampleIntervalElapsed()
        {
            DateTime nextTime = _Scheduler.NextAutoSampleTime.Value;
            DateTime now = DateTime.Now.AddMinutes(-SCHEDULE_BUFFER_MINUTES);
            if (nextTime > now) { return false; }
            return true;
        }

        private void OnAutoSampleEventCallBack(AutoSampleEventArgs e)
        {
            if (_Filter != e.Filter) { return; }
            _CurrentAction = e.Value;
        }

        private void ScheduleAutoSampleRun(SequenceItem sequenceItem)
        {
            if (sequenceItem == null) { return; }

            // Refreshes the scheduler's time first. A null result leaves the item and
            // _CurrentAction as they were; that happens when the feature is disabled, the duration
            // is not positive, or no start time is set.
            _Scheduler.UpdateCurrentAutoSampleTime();
            if (_Scheduler.NextAutoSampleTime == null) { return; }

            _CurrentAction = AutoSampleAction.Scheduled;

            Trace.WriteLine(string.Format("{0} - CH {1} Auto Sample scheduling run for {2}", DateTime.Now.ToString(), _Channel.GetDisplayName(), _Scheduler.NextAutoSampleTime.ToString()));

            sequenceItem.IsAutoSampleRun = true;
            sequenceItem.StartTime = _Scheduler.NextAutoSampleTime;

            // Normally moves the scheduler one interval past the time just stamped, so
            // NextAutoSampleTime no longer equals the item's start time.
            _Scheduler.UpdateNextAutoSampleTime();
        }

        private void SubscribeToAutoSampleActionChanged()
        {
            if (EventAggregator == null) { return; }

            EventAggregator.GetEvent<AutoSampleEvent>().Subscribe(OnAutoSampleEventCallBack);
        }
    }
}

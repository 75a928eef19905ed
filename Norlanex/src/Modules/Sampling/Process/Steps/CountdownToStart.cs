/*
 * Counts down to a sample's scheduled start time and shows the time left in the sample's notes.
 * Start decides once whether the countdown may run and, if so, marks the sample as counting down.
 * Each Tick first checks whether a remote start has been requested, which moves the start time to
 * now. The timer is stopped once the start time has passed or the time left falls to the pre-flush
 * duration or below.
 */
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Utils;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps.Base;
using Norlanex.Models.Core.Base;
using System;

namespace Norlanex.Modules.Sampling.Process.Steps
{
    internal sealed class CountdownToStart : SamplingStepBase
    {
        internal CountdownToStart(CoreChannelBase core, SamplingParameters parameters) : base(core, parameters)
        {
            // Turned off here as in each step in this folder, since a countdown can run for days.
            IsTimeOutEnabled = false;
            _RemoteStartHelper = new RemoteStartHelper(EventAggregator, Channel);
            _LastDisplayedTimeRemaining = null;
        }

        #region Members

        //---------------------------------------------------------------------------
        private bool _CanRun;
        /// <summary>
        /// Created once per step so that every Tick asks the same helper whether a remote start is
        /// needed.
        /// </summary>
        private readonly RemoteStartHelper _RemoteStartHelper;
        /// <summary>
        /// Set after a remote start so that the start time is moved to now only once and later
        /// ticks do not keep resetting it.
        /// </summary>
        private bool _IsCountDownSkipped;
        /// <summary>
        /// Null until the first display, which forces that display; afterwards it holds the value
        /// last written to the notes.
        /// </summary>
        private TimeSpan? _LastDisplayedTimeRemaining;

        //---------------------------------------------------------------------------
        private double _PreFlushDurationSeconds
        {
            get { return Parameters.ChannelConfiguration.PreFlushDurationMins * 60; }
        }

        //---------------------------------------------------------------------------
        private TimeSpan _TimeRemaining
        {
            // With no start time, the default is the first DateTime.Now and the second Now is read
            // a moment later, so the result is zero or slightly negative and the countdown ends.
            get { return Parameters.Sample.StartTime.GetValueOrDefault(System.DateTime.Now).Subtract(System.DateTime.Now); }
        }

        //---------------------------------------------------------------------------
        protected override bool Skip()
        {
            SetStatus("Skipping");
            return true;
        }

        //---------------------------------------------------------------------------
        protected override bool Start()
        {
            ClearStatusAndError();
            // Worked out once per start rather than on each tick, so a change to the sample state
            // during the countdown does not stop it.
            _CanRun = CanCountDownRun();
            if (_CanRun)
            {
                Parameters.Sample.SetCountDownState();
            }

            return true;
        }

        //---------------------------------------------------------------------------
        protected override void Tick()
        {
            // A remote start sets the start time to now, so in this same tick IsThereTimeRemaining
            // returns false and the timer is stopped.
            if (!_IsCountDownSkipped && _RemoteStartHelper.GetIsRemoteStartNeeded())
            {
                SkipCountDown();
            }

            // Stops when the time left is at or below PreFlushDurationMins. For example, with 5
            // minutes of pre-flush and 4.9 minutes left, the countdown ends that far ahead of the
            // start time.
            if (_CanRun && IsThereTimeRemaining() && !IsTimeToStartFlush())
            {
                DisplayTimeRemaining();
            }
            else
            {
                StopTimer();
            }
        }

        //---------------------------------------------------------------------------
        private bool CanCountDownRun()
        {
            // A fresh sample always counts down, while a restarted sample counts down only if it
            // was saved in the countdown state.
            if (!Parameters.IsSampleRestart) return true;
            if (Parameters.Sample.IsCountDown()) return true;
            return false;
        }

        //---------------------------------------------------------------------------
        private bool CanTimeRemainingDisplayBeUpdated()
        {
            if (!_LastDisplayedTimeRemaining.HasValue) return true;
            // Throttles note updates to at least one second of progress. For example, if 10:05.3
            // was last shown and 10:04.5 is left, the difference is 0.8 s and the notes stay
            // unchanged.
            if ((_LastDisplayedTimeRemaining.GetValueOrDefault() - _TimeRemaining).TotalSeconds >= 1) return true;
            return false;
        }

        //---------------------------------------------------------------------------
        private void DisplayTimeRemaining()
        {
            if (CanTimeRemainingDisplayBeUpdated())
            {
                // Read once so that the note and the stored value agree, because each read of
                // _TimeRemaining samples the clock again.
                TimeSpan currentTimeRemaining = _TimeRemaining;
                // For example, 1 day, 2 hours, 3 minutes and 4 seconds gives "01.02:03:04 until
                // start".
                Parameters.Sample.Notes = string.Format("{0} until start", currentTimeRemaining.ToString(@"dd\.hh\:mm\:ss"));
                _LastDisplayedTimeRemaining = currentTimeRemaining;
            }
        }

        //---------------------------------------------------------------------------
        private bool IsThereTimeRemaining()
        {
            if (_TimeRemaining.TotalSeconds <= 0) return false;
            return true;
        }

        //---------------------------------------------------------------------------
        private bool IsTimeToStartFlush()
        {
            if (_TimeRemaining.TotalMinutes <= Parameters.PreFlushDurationMins)
            {
                return true;
            }

            return false; ;
        }

        //---------------------------------------------------------------------------
        private void SkipCountDown()
        {
            Parameters.Sample.StartTime = System.DateTime.Now;
            _IsCountDownSkipped = true;
        }

        #endregion
    }
}

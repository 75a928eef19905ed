/*
 * Runs a flush of the channel for a set number of minutes, used both before a sample (pre-flush)
 * and after it (post-flush). The constructor picks the duration for the kind of flush and decides
 * whether the flush may run. If it may, the constructor moves the sample into the matching state.
 * Start turns the intake pump on. The flush time is measured by a stopwatch that starts on the
 * first Tick, and the time left is written to the sample's notes about once a second until it
 * reaches zero.
 */
using Belrador.Common.Utils;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps.Base;
using Norlanex.Models.Core.Base;
using System;

namespace Norlanex.Modules.Sampling.Process.Steps
{
    internal sealed class Flush : SamplingStepBase
    {
        internal Flush(CoreChannelBase core, SamplingParameters parameters, bool isPreFlush) : base(core, parameters)
        {
            IsTimeOutEnabled = false;
            // Must come before CanFlushRun, which reads _FlushDurationMinutes to reject zero or
            // negative durations.
            LoadFlushDuration(isPreFlush);
            _CanRun = CanFlushRun(isPreFlush);
            if (_CanRun)
            {
                LoadSampleStatus(isPreFlush);
            }

            _FlushStopwatch = new BelradorStopwatch();
            _LastDisplayedFlushSecondsRemaining = null;
        }

        #region Members

        //---------------------------------------------------------------------------
        private readonly bool _CanRun;
        private double _FlushDurationMinutes;
        private readonly BelradorStopwatch _FlushStopwatch;
        private double? _LastDisplayedFlushSecondsRemaining;

        //---------------------------------------------------------------------------
        private double _FlushDurationSeconds
        {
            get { return _FlushDurationMinutes * 60; }
        }

        //---------------------------------------------------------------------------
        private double _FlushSecondsRemaining
        {
            get
            {
                double retval = _FlushDurationSeconds - _FlushStopwatch.Elapsed.TotalSeconds;
                // Clamped so that an overrun never gives a negative count. For example, a 2-minute
                // flush is 120 s, and after 125 s it returns 0 rather than -5.
                if (retval < 0) return 0;
                return retval;
            }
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
            IntakePump.TurnOn();
            ClearStatusAndError();
            return true;
        }

        //---------------------------------------------------------------------------
        protected override void Tick()
        {
            // The stopwatch is started on the first tick, not in Start, so the flush time is
            // counted from the first tick.
            if (!_FlushStopwatch.IsRunning)
            {
                StartFlush();
            }

            DisplayFlushTimeRemaining();
            // When the flush may not run, the first tick still starts the stopwatch and writes one
            // note before the timer stops.
            if (!_CanRun || (_FlushSecondsRemaining <= 0))
            {
                StopTimer();
            }
        }

        //---------------------------------------------------------------------------
        private bool CanFlushRun(bool isPreFlush)
        {
            if (isPreFlush) return CanPreFlushRun();
            return CanPostFlushRun();
        }

        // ---------------------------------------------------------------------------
        private bool CanFlushSecondsRemainingDisplayBeUpdated()
        {
            if (!_LastDisplayedFlushSecondsRemaining.HasValue) return true;
            // Updates the note only after at least one more second has gone by since the value
            // last shown.
            if (_LastDisplayedFlushSecondsRemaining.GetValueOrDefault() - _FlushSecondsRemaining >= 1) return true;
            return false;
        }

        // ---------------------------------------------------------------------------
        private bool CanPostFlushRun()
        {
            // A zero or negative duration disables the flush. A fresh sample flushes, and a
            // restarted sample flushes only if it was saved in the post-flush state.
            if (_FlushDurationMinutes <= 0) return false;
            if (!Parameters.IsSampleRestart) return true;
            if (Parameters.Sample.IsPostFlush()) return true;
            return false;
        }

        // ---------------------------------------------------------------------------
        private bool CanPreFlushRun()
        {
            if (_FlushDurationMinutes <= 0) return false;
            if (!Parameters.IsSampleRestart) return true;
            // Same rule as the post-flush check, except that a restart resumes only a sample saved
            // in the pre-flush state.
            if (Parameters.Sample.IsPreFlush()) return true;
            return false;
        }

        // ---------------------------------------------------------------------------
        private void DisplayFlushTimeRemaining()
        {
            if (CanFlushSecondsRemainingDisplayBeUpdated())
            {
                double currentFlushSecondsRemaining = _FlushSecondsRemaining;
                // Math.Round rounds halves to the nearest even number here, so 59.5 s shows as 60
                // and 58.5 s shows as 58.
                Parameters.Sample.Notes = string.Format("Flushing for {0} seconds", Math.Round(currentFlushSecondsRemaining));
                _LastDisplayedFlushSecondsRemaining = currentFlushSecondsRemaining;
            }
        }

        //---------------------------------------------------------------------------
        private void LoadFlushDuration(bool isPreFlush)
        {
            if (isPreFlush)
            {
                _FlushDurationMinutes = Parameters.PreFlushDurationMins;
            }
            else
            {
                _FlushDurationMinutes = Parameters.PostFlushDurationMins;
            }
        }

        //---------------------------------------------------------------------------
        private void LoadSampleStatus(bool isPreFlush)
        {
            if (isPreFlush)
            {
                Parameters.Sample.SetPreFlushState();
            }
            else
            {
                Parameters.Sample.SetPostFlushState();
            }
        }

        //---------------------------------------------------------------------------
        private void StartFlush()
        {
            _FlushStopwatch.Start();
        }

        #endregion
    }
}

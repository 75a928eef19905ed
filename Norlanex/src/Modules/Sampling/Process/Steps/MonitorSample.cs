/*
 * Watches a running sample until it ends or needs a flow adjustment. Each channel pressure reading
 * runs UpdatePressure before UpdateFlowRate, because the deferral flag set by the first is checked
 * by the second. The timed Tick refreshes the sample state and countdown. It ends the sample when
 * pressure passes its limit or the end time is past; otherwise it applies the monitor's adjusted
 * flow rate and may move the step position. Either outcome unsubscribes from pressure, writes the
 * log once if the sample was not aborted, and stops the timer. Finish copies the monitor's results
 * into the parameters.
 */
using Belrador.Common.Collections;
using Belrador.Common.Utils;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Models;
using Norlanex.Infrastructure.Process.Steps.Base;
using Norlanex.Infrastructure.Utils.PositionAdjustment;
using Norlanex.Models.Core.Base;
using Norlanex.Models.FlowMonitor;
using Norlanex.Modules.Sampling.Models.FlowMonitor;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps.Base;
using BelradorFP.Events.FlowRate;
using BelradorFP.Modules.FlowRate.Models;
using BelradorFP.Utils;
using Prism.Events;
using System;

namespace Norlanex.Modules.Sampling.Process.Steps
{
    internal sealed class MonitorSample : SamplingStepBase
    {
        /// <summary>
        /// Used only to size the pressure history as SampleIntervalSecs × 2, so a 30 s interval
        /// keeps 60 readings.
        /// </summary>
        private const double NUMBER_OF_PRESSURE_UPDATES_PER_SEC = 2.0;
        /// <summary>
        /// Sets the wait before a forced no-flow adjustment as a fraction of the sample duration: a
        /// 60 minute sample gives 60 × 0.04 = 2.4 minutes.
        /// </summary>
        private const double PERCENT_OF_DURATION_FORCE_NO_FLOW_ADJUSTMENT = 0.04; // 4% of duration
        private const double PSID_STABLE_VARIANCE = 0.006;
        /// <summary>
        /// Readings at or above this psia never defer flow rate updates and are not added to the
        /// pressure history.
        /// </summary>
        private const double STABILITY_CHECK_PSIA_THRESHOLD = 0.5;
        private const double STABILITY_PERCENT = 0.1;

        /// <summary>
        /// Last average flow rate pushed to the display and voltage output, passed to SetProperty
        /// to detect a change.
        /// </summary>
        private double _AverageFlowRate;
        private readonly BelradorStopwatch _ForceNoFlowAdjustmentTimer = new BelradorStopwatch();
        private bool _DeferFlowRateUpdates;
        private FlowRateCalculator _FlowRateCalculator;
        private FlowRateMonitor _FlowRateMonitor;
        private FlowRateSetpointPublisher _FlowRateSetpointPublisher;
        private bool _ForceNoFlowAdjustment;
        /// <summary>
        /// Remaining time last written to the sample notes. It is null until the first write, so
        /// the first call always updates the notes.
        /// </summary>
        private TimeSpan? _LastDisplayedRemainingSampleTime = null;
        /// <summary>
        /// Fixed at construction from the sample duration and compared with the timer that Start
        /// restarts.
        /// </summary>
        private double _NoFlowWaitMinutes;
        private PressureTracker _PressureTracker;
        private bool _Disposed = false;

        #region Constructors

        internal MonitorSample(CoreChannelBase core, SamplingParameters parameters) : base(core, parameters)
        {
            // Initialize reads Parameters.Sample and the channel pressure, so these must be ready
            // when the step is built. It also sets the sample end time that every later time check
            // uses.
            Initialize();

            IsTimeOutEnabled = false; //we use sample duration to determine timeouts when monitoring the sample
        }

        #endregion Constructors

        #region Private Properties

        /// <summary>
        /// Zero before the start time, or when StartTime is null, because the fallback is a
        /// later-or-equal DateTime.Now. Otherwise it is now minus the start: a start 90 s ago gives
        /// 00:01:30.
        /// </summary>
        private TimeSpan _ElapsedSampleTime => DateTime.Now <= Parameters.Sample.StartTime.GetValueOrDefault(DateTime.Now) ? TimeSpan.Zero : DateTime.Now.Subtract(Parameters.Sample.StartTime.GetValueOrDefault());
        /// <summary>
        /// Negative once the end time has passed. Requires EndTime to have a value, which
        /// BuildFlowRateMonitorParameters sets during Initialize.
        /// </summary>
        private TimeSpan _RemainingSampleTime => Parameters.Sample.EndTime.Value.Subtract(DateTime.Now);

        #endregion Private Properties

        #region Protected Methods

        protected override bool Finish()
        {
            UnsubscribeFromChannelPressureUpdated();
            // CanLogFlowRates only moves from false to true here, so a permission gained earlier
            // is never cleared.
            if (!Parameters.CanLogFlowRates)
            {
                Parameters.CanLogFlowRates = _FlowRateMonitor.CanLogFlowRates;
            }
            // Snapshot of the monitor's results, stored before base.Finish completes the step.
            Parameters.CurrentSamplingAdjustmentData.FlowRateMonitorData = _FlowRateMonitor.GetData();
            return base.Finish();
        }

        protected override bool Start()
        {
            // Restarting here makes the forced no-flow wait count from the start of monitoring,
            // not from construction.
            _ForceNoFlowAdjustmentTimer.Restart();
            SubscribeToChannelPressureUpdated();
            return base.Start();
        }

        #endregion Protected Methods

        #region Private Methods

        // The flow rate calculations use the PSIA reading published by the channel pressure instance as soon as it is updated.

        private void UnsubscribeFromChannelPressureUpdated()
        {
            if (ChannelPressure != null)
            {
                // Removing a handler that is not attached does nothing. Calls from Tick, Finish
                // and OnErrorThrown after the first therefore have no further effect.
                ChannelPressure.PressureUpdated -= ChannelPressure_PressureUpdated;
            }
        }

        private void SubscribeToChannelPressureUpdated()
        {
            if (ChannelPressure != null)
            {
                ChannelPressure.PressureUpdated += ChannelPressure_PressureUpdated;
            }
        }

        private void ChannelPressure_PressureUpdated(DateTimeOffset timeStamp, double psia, double psig, int dac)
        {
            // Pressure comes first, so the deferral flag and volume filled are current for this
            // reading before the flow rate step checks that flag.
            UpdatePressure(psia);
            UpdateFlowRate(timeStamp, psia);
        }

        #endregion Private Methods

        protected override void Tick()
        {
            if (!IsCommunicating)
            {
                Parameters.Sample.SetNoCommunicationError();
            }
            else
            {
                Parameters.Sample.SetSamplingState();
            }
            Update();

            var isMaxPsiaReached = GetIsPressureAboveMaxEndingPsia();
            var isDurationElapsed = GetHasSampleDurationElapsed();
            var abortSample = isMaxPsiaReached || isDurationElapsed;

            // GetIsAdjustmentNeeded is evaluated on every tick, even when aborting, because it
            // also enables the monitor's no-flow override. A sample that is ending is never
            // adjusted.
            Parameters.IsAdjustmentNeeded = GetIsAdjustmentNeeded() && !abortSample;
            // Final when the sample ends or an adjustment is applied. For example, if the end time
            // has passed and an adjustment is wanted, IsAdjustmentNeeded becomes false, EndSample
            // runs and the timer stops.
            var isInFinalState = Parameters.IsAdjustmentNeeded || abortSample;

            // Ending the sample takes the place of any adjustment, so no new adjusted setpoint
            // follows the zero setpoint on the same tick.
            if (abortSample)
            {
                EndSample(isMaxPsiaReached);
            }
            if (Parameters.IsAdjustmentNeeded)
            {
                SetAdjustmentParameters();
                AdjustCurrentStepPosition();
            }
            // In neither case, the pressure subscription stays in place and the next tick checks
            // again.
            if (!isInFinalState)
            {
                return;
            }
            UnsubscribeFromChannelPressureUpdated();
            // An aborted sample skips this, and a log already written by a pressure update is not
            // written twice.
            if (!abortSample && !SampleDataLogHelper.HasDataLogUpdated)
            {
                UpdateDataLog();
            }
            // Stopping the timer ends this step's ticks.
            StopTimer();
        }

        protected override void OnErrorThrown(Exception ex)
        {
            base.OnErrorThrown(ex);
            // Stops further pressure readings from driving flow calculations once the step has
            // errored.
            UnsubscribeFromChannelPressureUpdated();
        }

        private void AdjustCurrentStepPosition()
        {
            var flowRate = _FlowRateMonitor.RawAverageFlowRate; //cloned so we don't adjust the FlowRate Adjustment List.
            // Each adjustment record is built from the previous ones in
            // CurrentPositionAdjustmentData and added to the history even when no move follows.
            var data = Parameters.SamplingDiagnosticData.CurrentPositionAdjustmentData.CreateNextPositionAdjustmentData(flowRate, FlowProfessor!.CurrentStepPosition);
            Parameters.SamplingDiagnosticData.CurrentPositionAdjustmentData.Adjustments.Add(data);
            CurrentPositionAdjustmentHelper.SetProjectedPositionIfNecessary(data);
            // The motor moves only when the helper has set a projected position.
            if (data.ProjectedPosition.HasValue)
            {
                FlowProfessor!.AdjustCurrentStepPosition(data.ProjectedPosition.Value);
            }
        }

        private FlowRateMonitorParameters BuildFlowRateMonitorParameters()
        {
            // Must run before the initializer reads Sample.EndTime.Value. Reading .Value on an
            // empty nullable, such as a null StartTime, throws InvalidOperationException.
            Parameters.Sample.SetEndTime(false);

            return new FlowRateMonitorParameters
            {
                TargetEndPsia = Parameters.SampleTargetEndPsia,
                AtmospherePsia = ChannelPressure!.AtmospherePsia,
                DeviceName = ChannelName,
                EventAggregator = EventAggregator,
                InitialTargetFlowRate = Parameters.TargetFlowRate,
                UpdateIntervalMS = Interval,
                TotalVolumeML = Parameters.TotalVolumeML,
                SampleDurationMins = Parameters.Sample.DurationMinutes,
                SampleStartTime = Parameters.Sample.StartTime.Value,
                SampleEndTime = Parameters.Sample.EndTime.Value,
                SampleIntervalSecs = Parameters.SampleIntervalSecs
            };
        }

        private bool CanElapsedTimeBeUpdated()
        {
            if (!Parameters.Sample.Elapsed.HasValue)
            {
                // This is the first iteration.
                return true;
            }
            else
            {
                // Throttles updates to whole seconds: with 00:01:10 stored and now at 00:01:10.6
                // the difference is 0.6 s, so there is no update; at 00:01:11 it updates.
                var difference = _ElapsedSampleTime.Subtract(Parameters.Sample.Elapsed.GetValueOrDefault());
                if (difference.TotalSeconds >= 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private bool CanRemainingSampleTimeDisplayBeUpdated()
        {
            if (!_LastDisplayedRemainingSampleTime.HasValue)
            {
                return true;
            }
            else
            {
                // Remaining time shrinks, so last shown minus current is positive: with 05:00
                // shown and 04:59.2 now, the gap is 0.8 s and the notes stay as they are.
                var difference = _LastDisplayedRemainingSampleTime.GetValueOrDefault().Subtract(_RemainingSampleTime);
                if (difference.TotalSeconds >= 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private void CleanUpElapsedTime()
        {
            // Snaps a nearly complete run to the exact duration, so a 60 minute sample ending at
            // 59.7 minutes records 60:00. Elapsed has a value here because Update runs before
            // EndSample on every tick.
            if (Math.Abs(Parameters.Sample.Elapsed.Value.TotalMinutes - Parameters.Sample.DurationMinutes) < 0.5)
            {
                Parameters.Sample.Elapsed = TimeSpan.FromMinutes(Parameters.Sample.DurationMinutes);
            }
        }

        private void DisplayRemainingSampleTime()
        {
            // Grab mode shows the fill target instead of a countdown and rewrites it on every tick
            // without throttling.
            if (Parameters.ChannelConfiguration.IsGrabSampleModeEnabled)
            {
                var pressure = Parameters.ChannelConfiguration.TargetEndPressureAsPsia(AtmospherePsia).ToString("N2");
                Parameters.Sample.Notes = $"Grab Sample - Filling to {pressure} psia";
            }
            else if (CanRemainingSampleTimeDisplayBeUpdated())
            {
                var remainingSampleTime = _RemainingSampleTime;
                // Note: We need to NOT use Milliseconds because it is not an accurate representation of the remaining time 
                // (ex. we could have a remaining time of 26 seconds that would be displayed as 25.9x seconds)
                Parameters.Sample.Notes = $"{remainingSampleTime.ToString("dd\\.hh\\:mm\\:ss")} remains";
                _LastDisplayedRemainingSampleTime = remainingSampleTime;
            }
        }

        private void EndSample(bool isMaxPsiaReached)
        {
            // Passing the pressure limit outside grab mode is an overfill and takes priority over
            // an elapsed duration. In grab mode, reaching the target counts as normal completion.
            if (isMaxPsiaReached && !Parameters.ChannelConfiguration.IsGrabSampleModeEnabled)
            {
                SetSampleOverTarget();
            }
            else
            {
                SetSampleCompletionState();
            }

            CleanUpElapsedTime();
            SampleDataLogHelper.RecordEndTimeAndDuration(isMaxPsiaReached);
            // Both the output voltage and the published setpoint are driven to zero, however the
            // sample ended.
            RaiseFlowRateVoltageChanged(0.0);
            _FlowRateSetpointPublisher.FlowRateSetpoint = 0.0;
        }

        private bool GetDeferFlowRateUpdates(double currentPsia)
        {
            // Above the threshold the reading is not queued, so the history holds only readings
            // taken below it.
            if (currentPsia >= STABILITY_CHECK_PSIA_THRESHOLD)
            {
                //confirmed vacuum operating pressure is high enough for stable readings
                return false;
            }
            //must be approaching vacuum, so look at constistency of pressures received...
            _PressureTracker.Enqueue(currentPsia);
            // A true result stops UpdateFlowRate from calculating flow for this reading. The two
            // constants are passed to the tracker's stability test.
            return _PressureTracker.IsStable(PSID_STABLE_VARIANCE, STABILITY_PERCENT);
        }

        private bool GetForceNoFlowAdjustment(double currentPsia)
        {
            if (!_DeferFlowRateUpdates)
            {
                return false;
            }
            // True only while updates are deferred and the time since Start exceeds the wait, for
            // example past 2.4 minutes on a 60 minute sample. The timer is not reset when deferral
            // ends.
            if (_ForceNoFlowAdjustmentTimer.Elapsed.TotalMinutes > _NoFlowWaitMinutes)
            {
                return true;
            }
            return false;
        }

        private bool GetHasSampleDurationElapsed()
        {
            var endTime = Parameters.Sample.EndTime.Value;
            // Strictly after the end time, so the exact end instant still counts as running.
            if (DateTime.Now > endTime)
            {
                return true;
            }
            return false;
        }

        private bool GetIs1SecDifferenceInEndTime()
        {
            // True only when the remaining time is above 0 and at most 2 seconds: 1.5 s gives
            // true, while 2.5 s or a passed end time gives false.
            if (_RemainingSampleTime.TotalSeconds > 2)
            {
                return false;
            }
            else if (_RemainingSampleTime.TotalSeconds > 0)
            {
                return true;
            }
            return false;
        }

        private bool GetIsAdjustmentNeeded()
        {
            // The override is enabled before the grab mode check, so it is applied even when no
            // adjustment can follow.
            if (_ForceNoFlowAdjustment)
            {
                _FlowRateMonitor.EnableNoFlowAdjustmentOverride();
            }
            if (Parameters.ChannelConfiguration.IsGrabSampleModeEnabled)
            {
                return false;
            }
            if (_FlowRateMonitor.IsAdjustmentNeeded)
            {
                return true;
            }
            return false;
        }

        private bool GetIsPressureAboveMaxEndingPsia()
        {
            if (Parameters.ChannelConfiguration.IsGrabSampleModeEnabled)
            {
                // Grab mode ends on the configured target pressure, converted with the current
                // atmosphere; other modes end on MaxEndPsia. Both comparisons are strict.
                if (SamplePressure > Parameters.ChannelConfiguration.TargetEndPressureAsPsia(AtmospherePsia))
                {
                    return true;
                }
                return false;
            }

            if (SamplePressure > Parameters.ChannelConfiguration.MaxEndPsia)
            {
                return true;
            }
            return false;
        }

        private int GetPressureTrackerSize()
        {
            // For example, a 30 second interval gives 60 readings.
            var size = Parameters.SampleIntervalSecs * NUMBER_OF_PRESSURE_UPDATES_PER_SEC;
            try
            {
                // Math.Round sends halves to even, so 2.5 becomes 2. Convert.ToInt32 throws for
                // NaN or values outside the int range, and any failure falls back to 2 readings.
                return Convert.ToInt32(Math.Round(size));
            }
            catch
            {
                return (int)NUMBER_OF_PRESSURE_UPDATES_PER_SEC; //ensure we have least 2 updates in the history...
            }
        }

        private void Initialize()
        {
            _LastDisplayedRemainingSampleTime = null;
            _FlowRateCalculator = new FlowRateCalculator(Parameters.TotalVolumeML, AtmospherePsia, Parameters.SampleIntervalSecs, LogDirectory);
            // BuildFlowRateMonitorParameters sets the sample end time here, and the remaining-time
            // and duration checks rely on it afterwards.
            _FlowRateMonitor = new FlowRateMonitor(BuildFlowRateMonitorParameters());
            _PressureTracker = new PressureTracker(GetPressureTrackerSize());
            _NoFlowWaitMinutes = Parameters.Sample.DurationMinutes * PERCENT_OF_DURATION_FORCE_NO_FLOW_ADJUSTMENT;
            // The starting setpoint is the formatted target flow rate, the same form
            // SetAdjustmentParameters publishes after each adjustment.
            _FlowRateSetpointPublisher = new FlowRateSetpointPublisher(EventAggregator, ChannelId)
            {
                FlowRateSetpoint = FlowRateFormatter.Format(Parameters.TargetFlowRate, false)
            };
            UpdateDisplayedFlowRatesAndAverage();
        }

        private void RaiseFlowRateDisplayChanged(double value)
        {
            // The display event gets the formatted value, whereas the voltage event carries the
            // raw value.
            var formattedValue = FlowRateFormatter.Format(value, false);
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<FlowRateDisplayChangedEvent>().Publish(new FlowRateDisplayChangedEventArgs(formattedValue, ChannelId));
            }
        }

        private void RaiseFlowRateVoltageChanged(double value)
        {
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<FlowRateVoltageChangedEvent>().Publish(new FlowRateVoltageChangedEventArgs(value, ChannelId));
            }
        }

        private void SetAdjustmentParameters()
        {
            // The new target becomes the published setpoint and is stamped in UTC, and the
            // monitor's adjustment count rises once for each applied adjustment.
            Parameters.TargetFlowRate = _FlowRateMonitor.AdjustedFlowRate;
            _FlowRateSetpointPublisher.FlowRateSetpoint = FlowRateFormatter.Format(Parameters.TargetFlowRate, false);
            Parameters.LastTimeAdjusted = DateTimeOffset.UtcNow;
            _FlowRateMonitor.IncrementAdjustmentCount();
        }

        private void SetSampleCompletionState()
        {
            Parameters.IsSampleCompleted = true;
            SetFlowRate(0.0);
            ResetFlowRateVoltageOutput();
        }

        private void SetSampleOverTarget()
        {
            Parameters.Sample.SetOverFillState();
            // Copied after SetOverFillState so the abort fields carry the overfill status and
            // notes. IsErrored marks the step as failed.
            Parameters.AbortChannelState = Parameters.Sample.ChannelStatus;
            Parameters.AbortNotes = Parameters.Sample.Notes;
            IsErrored = true;
        }

        private void Update()
        {
            // Elapsed time is updated before the countdown, and both are throttled to one-second
            // steps.
            SampleDataLogHelper.UpdateChannelState();
            UpdateElapsedTime();
            DisplayRemainingSampleTime();
        }

        private void UpdateDataLog()
        {
            if (Parameters.CanLogFlowRates)
            {
                // Logs AverageFlowRate, whereas position adjustment uses RawAverageFlowRate.
                SampleDataLogHelper.UpdateDataLog(_FlowRateMonitor.AverageFlowRate);
            }
        }

        private void UpdateDisplayedFlowRateAndFlowRateVoltage(double value)
        {
            // When SetProperty reports no change, neither event is published, so a repeated
            // average causes no display or voltage traffic.
            if (!SetProperty(ref _AverageFlowRate, value)) return;
            RaiseFlowRateDisplayChanged(value);
            RaiseFlowRateVoltageChanged(value);
        }

        private void UpdateDisplayedFlowRatesAndAverage()
        {
            // Takes the average from the log helper, not from the monitor. UpdateFlowRate calls
            // this right after writing the data log.
            UpdateDisplayedFlowRateAndFlowRateVoltage(SampleDataLogHelper.AverageFlowRate);
        }

        private void UpdateElapsedTime()
        {
            // Prevents the screen from updating every iteration.
            // We want the time displayed to be only as accurate as a second.
            if (CanElapsedTimeBeUpdated())
            {
                Parameters.Sample.Elapsed = _ElapsedSampleTime;
            }
        }

        private void UpdateFlowRate(DateTimeOffset timeStamp, double currentPsia)
        {
            try
            {
                // While deferred, no flow is calculated and nothing downstream is updated for this
                // reading.
                if (_DeferFlowRateUpdates)
                {
                    return;
                }
                var rawFlowRate = _FlowRateCalculator.CalculateFlowRate(timeStamp, currentPsia);
                // With no rate for this reading, nothing further is updated.
                if (!rawFlowRate.HasValue)
                {
                    return;
                }
                _FlowRateMonitor.UpdateFlowRate(rawFlowRate.GetValueOrDefault());
                if (!Parameters.CanLogFlowRates)
                {
                    Parameters.CanLogFlowRates = _FlowRateMonitor.CanLogFlowRates;
                }
                Parameters.LastRecordedFlowRate = _FlowRateMonitor.AverageFlowRate;
                // The raw average is set here, while LastRecordedFlowRate keeps the monitor's
                // AverageFlowRate.
                SetRawFlowRate(_FlowRateMonitor.RawAverageFlowRate);

                if (Parameters.CanLogFlowRates)
                {
                    UpdateDataLog();
                    UpdateDisplayedFlowRatesAndAverage();
                }
            }
            catch (Exception e)
            {
                // Errors stay inside the pressure callback and go through HandleError, which also
                // records them in the sampling diagnostic data.
                HandleError(e);
            }
        }

        private void UpdatePressure(double currentPsia)
        {
            // Deferral is set first because GetForceNoFlowAdjustment reads the new value.
            _DeferFlowRateUpdates = GetDeferFlowRateUpdates(currentPsia);
            _ForceNoFlowAdjustment = GetForceNoFlowAdjustment(currentPsia);
            SampleDataLogHelper.RecordMidPsia(currentPsia);

            // Volume filled is updated for every reading, whether or not flow updates are
            // deferred.
            _FlowRateMonitor.UpdateCurrentVolumeFilled(currentPsia);
            Parameters.CurrentVolumeFilledML = _FlowRateMonitor.CurrentVolumeFilledML;
        }

        #region IDisposable Support

        // This code added to correctly implement the disposable pattern.
        protected override void Dispose(bool disposing)
        {
            // The flag makes later calls skip the cleanup, though base.Dispose still runs each
            // time.
            if (!_Disposed)
            {
                if (disposing)
                {
                    StopTimer();
                    if (_FlowRateMonitor is not null)
                    {
                        _FlowRateMonitor.Dispose();
                    }
                }

                // Cleared whether or not disposing is true, so any later access finds null.
                _FlowRateMonitor = null;
                _Disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion IDisposable Support
    }
}

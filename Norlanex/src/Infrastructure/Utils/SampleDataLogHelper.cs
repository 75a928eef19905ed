/*
 * Fills one DataLogItem over the life of one sample run, from its SequenceItem. The constructor
 * fixes the mid-point time, sets an update interval of 2% of the sample duration clamped to 1–60
 * minutes, seeds a list of flow rates from any prior minimum, maximum and average (or else the
 * starting rate), and starts the update stopwatch. UpdateDataLog is polled with the current flow
 * rate; it appends that rate at most once per interval and rewrites the minimum, maximum and
 * average. The Record and Load methods fill in pressures, times and sample settings, and the load
 * step fills only fields that are still unset, so a resumed log keeps its values.
 */
using BelradorFP.Enums;
using BelradorFP.Utils;
using Belrador.Common.Utils;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Belrador.MVVM.Models.Base;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.DataLog.Models;
using Norlanex.Modules.Sequence.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Norlanex.Infrastructure.Utils
{
    internal sealed class SampleDataLogHelper
    {
        internal double AverageFlowRate
        {
            // After construction the list always holds at least one value, so Average does not
            // throw here.
            get { return FlowRateFormatter.Format(_ThreadSafeAverageFlowRates.Average(), false);  }
        }
        internal bool HasDataLogUpdated { get; private set; }

        bool _IsSampleAtMidPoint
        {
            get
            {
                // True from the mid-point time onward, including the exact moment.
                if (DateTime.Now < _SampleMidPointTime)
                    return false;
                return true;
            }
        }

        List<double> _ThreadSafeAverageFlowRates
        {
            get
            {
                lock (_AverageFlowRatesLock)
                {
                    return _AverageFlowRates;
                }
            }
        }

        #region Constructors

        internal SampleDataLogHelper(DataLogItem dataLog, SequenceItem sample, double startingFlowRate)
        {
            _DataLog = dataLog;
            _Sample = sample;
            Initialize(startingFlowRate);
        }

        #endregion Constructors

        #region Private Methods

        bool DoesInitialDataExist()
        {
            if (!_DataLog.StartPsia.HasValue)
                return false;
            return true;
        }

        bool DoesMidPointDataExist()
        {
            if (!_DataLog.MidPsia.HasValue)
                return false;
            return true;
        }

        double GetDataLogUpdateIntervalMinutes()
        {
            // A 1440-minute sample gives 28.8 minutes. A 30-minute sample gives 0.6, which is
            // raised to 1. A 5000-minute sample gives 100, which is lowered to 60.
            var minutes = _Sample.DurationMinutes * DATALOG_UPDATE_INTERVAL_PERCENT;

            if (minutes < MIN_DATALOG_UPDATE_INTERVAL_MINUTES)
                minutes = MIN_DATALOG_UPDATE_INTERVAL_MINUTES;

            if (minutes > MAX_DATALOG_UPDATE_INTERVAL_MINUTES)
                minutes = MAX_DATALOG_UPDATE_INTERVAL_MINUTES;

            return minutes;
        }

        bool GetIsDataLogUpdateDue()
        {
            if (_DataLogUpdateTimer.Elapsed.TotalMinutes > _UpdateIntervalMinutes)
                return true;
            return false;
        }

        DateTime GetSampleMidPointTime()
        {
            var halfTimeMinutes = _Sample.DurationMinutes / 2;
            // A sample without a start time is measured from now; a 60-minute sample started at
            // 10:00 has its mid-point at 10:30.
            var midPoint = _Sample.StartTime.GetValueOrDefault(DateTime.Now).AddMinutes(halfTimeMinutes);
            return midPoint;
        }

        void Initialize(double startingFlowRate)
        {
            _SampleMidPointTime = GetSampleMidPointTime();
            _IsInitialDataLogRecorded = DoesInitialDataExist();
            // An existing MidPsia marks the mid-point as already recorded, so RecordMidPsia does
            // not touch it.
            _IsMidPointDataLogRecorded = DoesMidPointDataExist();
            _UpdateIntervalMinutes = GetDataLogUpdateIntervalMinutes();

            LoadPriorValuesIfAnyIntoAverageFlowRates();
            // Seeding here guarantees a non-empty list, which AverageFlowRate relies on.
            if (!_ThreadSafeAverageFlowRates.Any())
                _ThreadSafeAverageFlowRates.Add(startingFlowRate);

            _DataLogUpdateTimer.Start();
        }

        void LoadAverageFlowRatesIntoDataLog(double averageFlowRate)
        {
            _ThreadSafeAverageFlowRates.Add(averageFlowRate);

            if (!_ThreadSafeAverageFlowRates.Any())
                return;

            // Minimum and maximum use only positive rates, while the average covers every entry;
            // for example, [0, 100, 110] gives minimum 100, maximum 110 and average 70.
            var nonZeroDataPointsOnly = _ThreadSafeAverageFlowRates.Where(q => q > 0);

            if (nonZeroDataPointsOnly == null || !nonZeroDataPointsOnly.Any())
                return;

            var minFlowRate = nonZeroDataPointsOnly.Min();
            var maxFlowRate = nonZeroDataPointsOnly.Max();

            UpdateMinFlowRate(minFlowRate);
            UpdateMaxFlowRate(maxFlowRate);
            _DataLog.AvgFlowRate = FlowRateFormatter.Format(_ThreadSafeAverageFlowRates.Average(), false);
        }

        void LoadPriorValuesIfAnyIntoAverageFlowRates()
        {
            // Prior values enter as single entries. A resumed log holding minimum 95, maximum 105
            // and average 100 averages new rates together with [95, 105, 100].
            if (_DataLog.MinFlowRate.HasValue && _DataLog.MinFlowRate > 0)
                _ThreadSafeAverageFlowRates.Add(_DataLog.MinFlowRate.Value);

            if (_DataLog.MaxFlowRate.HasValue && _DataLog.MaxFlowRate > 0)
                _ThreadSafeAverageFlowRates.Add(_DataLog.MaxFlowRate.Value);

            if (_DataLog.AvgFlowRate.HasValue && _DataLog.AvgFlowRate > 0)
                _ThreadSafeAverageFlowRates.Add(FlowRateFormatter.Format(_DataLog.AvgFlowRate.Value, false));
        }

        void UpdateFlowRate(double flowRate)
        {
            LoadAverageFlowRatesIntoDataLog(flowRate);
            Trace.WriteLine(string.Format("{0} - Avg. Flow: {1} cc/min Min. Flow: {2} cc/min Max. Flow: {3} cc/min", DateTimeOffset.Now.ToString(), _DataLog.AvgFlowRate, _DataLog.MinFlowRate, _DataLog.MaxFlowRate));
        }

        void UpdateMaxFlowRate(double maxFlow)
        {
            if (!_DataLog.MaxFlowRate.HasValue && maxFlow > 0)
            {
                _DataLog.MaxFlowRate = maxFlow;
                return;
            }
            
            // The stored maximum only ever grows; a lower or non-positive value leaves it
            // unchanged.
            if (maxFlow > 0 && maxFlow > _DataLog.MaxFlowRate)
                _DataLog.MaxFlowRate = maxFlow;
        }

        void UpdateMinFlowRate(double minFlow)
        {
            if (!_DataLog.MinFlowRate.HasValue && minFlow > 0)
            {
                _DataLog.MinFlowRate = minFlow;
                return;
            }

            // In the same way, the stored minimum only ever shrinks.
            if (minFlow > 0 && minFlow < _DataLog.MinFlowRate)
                _DataLog.MinFlowRate = minFlow;
        }

        #endregion Private Methods

        #region Internal Methods

        internal void Cleanup()
        {
            // Closes out a sample that recorded a start pressure but no duration, using now as the
            // end. StartTime must already be set, which LoadInitialSamplingParameters does.
            if (!_DataLog.Duration.HasValue && _DataLog.StartPsia.HasValue)
            {
                _DataLog.EndTime = DateTime.Now;
                _DataLog.Duration = _DataLog.EndTime.Value.Subtract(_DataLog.StartTime.Value);
            }

            _DataLog.ChannelState = _Sample.ChannelStatus;
        }

        internal void LoadInitialSamplingParameters(IChannelConfiguration channelConfiguration, double sampleTargetEndPsia, double targetFlowRate)
        {
            if (_DataLog == null)
                return;

            // Each field is filled only when still empty, so calling this on a resumed log keeps
            // the values recorded earlier.
            if (!_DataLog.StartTime.HasValue)
                _DataLog.StartTime = _Sample.StartTime.GetValueOrDefault(DateTime.Now);

            if (!_DataLog.StartPsia.HasValue)
                _DataLog.StartPsia = _Sample.Pressure;

            if (!_DataLog.SampleDurationMinutes.HasValue)
                _DataLog.SampleDurationMinutes = _Sample.DurationMinutes;

            if (!_DataLog.SampleVolumeML.HasValue)
                _DataLog.SampleVolumeML = channelConfiguration.SampleVolumeML();

            if (!_DataLog.SampleTargetEndPsia.HasValue)
                _DataLog.SampleTargetEndPsia = sampleTargetEndPsia;

            if (!_DataLog.SampleCalibratedFlowRate.HasValue)
                _DataLog.SampleCalibratedFlowRate = targetFlowRate;

            if (!_DataLog.Restrictor.HasValue)
                _DataLog.Restrictor = channelConfiguration.Restrictor;

            if (!_DataLog.Channel.HasValue)
                _DataLog.Channel = _Sample.Channel;

            if (!_DataLog.Position.HasValue)
                _DataLog.Position = _Sample.Position;

            if (string.IsNullOrEmpty(_DataLog.CanisterId))
                _DataLog.CanisterId = _Sample.CanisterId;

            if (string.IsNullOrEmpty(_DataLog.Name))
                _DataLog.Name = _Sample.Name;

            if (!_DataLog.AdjustCount.HasValue)
                _DataLog.AdjustCount = 0;
        }

        internal void RecordEndPsia(double endPsia)
        {
            _DataLog.EndPsia = Math.Round(endPsia, 2);
        }

        internal void RecordEndTimeAndDuration(bool useNewEndTime)
        {
            if (useNewEndTime)
                _Sample.EndTime = DateTime.Now;

            // With useNewEndTime false, the sample must already have an EndTime, and the duration
            // is the planned sample length rather than the measured span.
            _DataLog.EndTime = _Sample.EndTime.Value;

            if (useNewEndTime)
                _DataLog.Duration = _DataLog.EndTime.Value.Subtract(_DataLog.StartTime.Value);
            else
                _DataLog.Duration = TimeSpan.FromMinutes(_Sample.DurationMinutes);
        }

        internal void RecordMidPsia(double currentPsia)
        {
            // Records only once per helper, on the first call at or after the mid-point; a mid
            // pressure already in the log is kept.
            if (!_IsSampleAtMidPoint)
                return;

            if (_IsMidPointDataLogRecorded)
                return;

            if (!_DataLog.MidPsia.HasValue)
                _DataLog.MidPsia = Math.Round(currentPsia, 2);

            _IsMidPointDataLogRecorded = true;
        }

        internal void RecordStartPsia(double startPsia)
        {
            _DataLog.StartPsia = Math.Round(startPsia, 2);
        }

        internal void UpdateChannelState()
        {
            _DataLog.ChannelState = _Sample.ChannelStatus;
        }

        internal void UpdateDataLog(double flowRate)
        {
            // Flow rates passed between updates are dropped; only one per interval enters the
            // list.
            if (!GetIsDataLogUpdateDue())
                return;

            UpdateFlowRate(flowRate);
            // Stays true once set; nothing here clears it.
            HasDataLogUpdated = true;
            _DataLogUpdateTimer.Restart();
        }

        #endregion Internal Methods

        #region Private Fields

        readonly List<double> _AverageFlowRates = new List<double>();
        readonly object _AverageFlowRatesLock = new object();
        readonly DataLogItem _DataLog;
        readonly BelradorStopwatch _DataLogUpdateTimer = new BelradorStopwatch();
        bool _IsInitialDataLogRecorded = false;
        bool _IsMidPointDataLogRecorded = false;
        readonly SequenceItem _Sample;
        DateTime _SampleMidPointTime;
        double _UpdateIntervalMinutes;

        #endregion Private Fields

        #region Private Constants 

        const double DATALOG_UPDATE_INTERVAL_PERCENT = 0.02;
        const double MAX_DATALOG_UPDATE_INTERVAL_MINUTES = 60;
        const double MIN_DATALOG_UPDATE_INTERVAL_MINUTES = 1;

        #endregion Private Constants
    }
}

/*
 * Watches one heater zone's temperature readings on every control pass and latches a safety trip
 * when the average stays too hot or too cold, the rise rate stays too slow, or the rise rate
 * swings too much. Control works out a single canMonitor flag from GetCanMonitor and hands it to
 * each check in a fixed order. Each check clears its own fault counter or rise-rate history
 * whenever monitoring is off or its condition passes, so only consecutive failing passes build up
 * toward a trip. Every trip goes through SetIsSafetyTripped, which raises SafetyTripped to the
 * owning zone controller and writes the safety log. Once tripped, GetCanMonitor returns false
 * until ResetSafety clears the latch and the counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrador.Common.Collections;
using Belrador.Common.Utils;
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models;
using Belrador.Logging;
using Belrador.MVVM.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;

namespace Belrador.SL2.Controllers.TemperatureZones
{
    internal sealed class SafetyController : EventAggregatorBase, INotifySafetyTripped
    {
        /// <summary>
        /// The stopwatch only starts on the first GetCanMonitor call, so this many seconds are
        /// counted from the first Control pass, not from construction.
        /// </summary>
        private const double INITIAL_DELAY_SECS = 8;
        private const double MAX_SECONDS_NO_PROGRESS = 120;
        /// <summary>
        /// A reading counts as under setpoint only when it is below Setpoint minus this value; for
        /// a setpoint of 200 that means below 185.
        /// </summary>
        private const double WITHIN_SETPOINT_RANGE = 15;
        /// <summary>
        /// Only used to turn fault counts into seconds for log messages, for example 5 counts times
        /// 0.4 gives 2.0 seconds; trip decisions compare raw counts.
        /// </summary>
        private const double UNICARD_COMM_CONVERT_COUNT_TO_SECONDS = 0.4;

        private readonly TemperatureZoneController _Controller;

        /// <summary>
        /// Holds up to 80 rise rates; CheckRiseRateDelta does nothing until it is full and clears
        /// it on any pass that cannot be monitored.
        /// </summary>
        private readonly FixedConcurrentQueue<double> _HistoricalRiseRates = new FixedConcurrentQueue<double>(80);

        private readonly BelradorStopwatch _InitialDelayTimer = new BelradorStopwatch();

        /// <summary>
        /// Once cleared this never becomes true again, and ResetSafety does not restart the delay.
        /// </summary>
        private bool _IsInitialDelay = true;

        /// <summary>
        /// Baseline average and time for CheckTotalProgress; both are cleared together whenever
        /// monitoring is off.
        /// </summary>
        private double? _InitialReading;

        private DateTime? _InitialReadingTimeStamp;

        /// <summary>
        /// Counts consecutive failing passes, capped at 10000 by each check, and reset to zero on
        /// any passing or unmonitored pass.
        /// </summary>
        private int _MaxTempFaultCount;

        private int _MinRiseRateFaultCount;

        private int _MinTempFaultCount;

        private SafetyConfig _SafetyConfig;

        /// <summary>
        /// Explicit interface event that stores handlers in the private field, so subscribers can
        /// only attach through INotifySafetyTripped.
        /// </summary>
        event EventHandler<SafetyEventArgs> INotifySafetyTripped.SafetyTripped
        {
            add { _SafetyTripped += value; }
            remove { _SafetyTripped -= value; }
        }

        private event EventHandler<SafetyEventArgs> _SafetyTripped;

        public bool IsSafetyEnabled
        {
            get { return _SafetyConfig.IsSafetyEnabled; }
        }

        /// <summary>
        /// This property remains true until it is explicitly set false by ResetSafety
        /// </summary>
        public bool IsSafetyTripped { get; private set; }

        public int MaxFaultCount
        {
            get { return _SafetyConfig.MaxFaultCount; }
        }

        public double MaxRiseRateDelta
        {
            get { return _SafetyConfig.MaxRiseRateDelta; }
        }

        public int MaxRiseRateFaultCount
        {
            get { return _SafetyConfig.MaxRiseRateFaultCount; }
        }

        public double MaxTemperature
        {
            get { return _SafetyConfig.MaxTemperature; }
        }

        public double MinRiseRate
        {
            get { return _SafetyConfig.MinRiseRate; }
        }

        public double MinTemperature
        {
            get { return _SafetyConfig.MinTemperature; }
        }

        public string SafetyLogFilePath
        {
            // The path is built by plain concatenation, so LogDirectory needs a trailing
            // separator; "logs/" gives "logs/HeaterSafetyLog.txt".
            get { return string.Concat(_SafetyConfig.LogDirectory, @"HeaterSafetyLog.txt"); }
        }

        public bool VerboseDebugOutput
        {
            get { return _SafetyConfig.VerboseDebugOutput; }
        }

        public string VerboseLogFilePath
        {
            // Produces one file per zone; LogDirectory "logs/", board 2 and name "Z1" give
            // "logs/Board2Z1SafetyLog.txt".
            get { return string.Format(@"{0}Board{1}{2}SafetyLog.txt", _SafetyConfig.LogDirectory, _Controller.BoardNumber, _Controller.Name); }
        }

        public bool VerboseLogging
        {
            get { return _SafetyConfig.VerboseLogging; }
        }

        public SafetyController(IEventAggregator eventAggregator, TemperatureZoneController controller)
            : base(eventAggregator)
        {
            _Controller = controller;
            // Starting config until SetSafetyConfig replaces it, with max fault count 5 and
            // minimum rise rate 2.
            _SafetyConfig = new SafetyConfig(false);
            _SafetyConfig.SetMaxFaultCount(5);
            _SafetyConfig.SetMinRiseRate(2);
            _MaxTempFaultCount = 0;
            _MinTempFaultCount = 0;
            _MinRiseRateFaultCount = 0;
            IsSafetyTripped = false;
        }



        /// <summary>
        /// Clears the counters before releasing the latch. SetIsSafetyTripped then raises the event
        /// and logs even when the controller was not tripped.
        /// </summary>
        public void ResetSafety()
        {
            _MaxTempFaultCount = 0;
            _MinTempFaultCount = 0;
            _MinRiseRateFaultCount = 0;
            SetIsSafetyTripped(false, string.Empty);
        }

        /// <summary>
        /// Typcasts the 'value' as a SafetyEventArgs object and passes it to RaiseSafetyTripped
        /// </summary>
        public bool SetIsSafetyTripped(bool value, string message)
        {
            // Compared before the assignment below; it decides whether the aggregator publish
            // happens.
            var hasValueChanged =
                value != IsSafetyTripped;

            IsSafetyTripped = value;

            var safetyEventArgs =
                new SafetyEventArgs(value, message, _Controller.BoardNumber,
                                    _Controller.Name, null);

            // The event and the log write happen on every call, even when the value is unchanged;
            // only the aggregator publish depends on a change.
            RaiseSafetyTripped(safetyEventArgs);

            LogWriter.WriteToFile(SafetyLogFilePath, String.Concat(DateTime.Now.ToString(),
                         " - ", safetyEventArgs.ToString()), true, true);

            if (hasValueChanged)
            {
                var uiPublish = EventAggregator;
                // With no event aggregator the change is still reported through the return value,
                // just not published.
                if (uiPublish == null)
                {
                    return hasValueChanged;
                }

                uiPublish.GetEvent<SafetyEvent>().Publish(safetyEventArgs);
            }

            return hasValueChanged;
        }

        /// <summary>
        /// canMonitor is worked out once, so every check in this pass sees the same gate. A trip in
        /// an early check does not stop the later ones; a later trip calls SetIsSafetyTripped
        /// again, which raises the event and logs again but does not publish again.
        /// </summary>
        internal void Control(IEnumerable<double> readings)
        {
            var canMonitor = GetCanMonitor(readings);

            
            CheckMaxTemperature(canMonitor, readings);
            CheckMinTemperature(canMonitor, readings);
            CheckMinRiseRate(canMonitor, readings);
            CheckRiseRateDelta(canMonitor);
        }

        internal void SetSafetyConfig(SafetyConfig value)
        {
            _SafetyConfig = value;
        }

        private void CheckMaxTemperature(bool canMonitor, IEnumerable<double> readings)
        {
            if (!canMonitor)
            {
                ResetMaxTempFaultCount();
                return;
            }

            // canMonitor being true means the readings are non-empty, because
            // GetAreMajorityOfReadingsUnderSetpoint returns false for null or empty input, so
            // Average has values here.
            var avgReading = readings.Average();

            // Only an average strictly below the maximum resets; an average equal to
            // MaxTemperature counts as a fault.
            if (avgReading < MaxTemperature)
            {
                ResetMaxTempFaultCount();
                return;
            }

            if (_MaxTempFaultCount < 10000)
            {
                _MaxTempFaultCount++;
            }

            //// Initial for some debugging
            if (_MaxTempFaultCount > 0)
            {
                var verboseMsg = string.Format("[Bd {0}][{1}] {2} Power: {3} Avg Temp: {4} Max Temp: {5} Fault Cnt: {6} Max Faults: {7}",
                    _Controller.BoardNumber,
                    _Controller.Name,
                    _Controller.GetStatus(""),
                    _Controller.HeaterPower,
                    avgReading.ToString("N2"),
                    MaxTemperature.ToString(),
                    _MaxTempFaultCount,
                    MaxFaultCount);
                
                // writing to a file is not very expensive compared to writing to a file only when errors occur
                if (VerboseLogging)
                {
                    LogWriter.WriteToFile(VerboseLogFilePath, String.Concat(DateTime.Now.ToString(),
                        " - ", verboseMsg), true, true);
                }
            }

            // Trips when the count goes past MaxFaultCount; with the default of 5 that is the
            // sixth consecutive failing pass.
            if (_MaxTempFaultCount > MaxFaultCount)
            {
                SetIsSafetyTripped(true, string.Format("Max Temp Exceeded: {0} ({1})", avgReading.ToString("N0"),
                                                       MaxTemperature.ToString("N0")));
            }
        }

        private void CheckMinRiseRate(bool canMonitor, IEnumerable<double> readings)
        {
            if (!canMonitor)
            {
                ResetMinRiseRateFaultCount();
                return;
            }

            var riseRate = _Controller.Rise;

            // A missing rise rate is treated as passing and resets the count.
            if (!riseRate.HasValue)
            {
                ResetMinRiseRateFaultCount();
                return;
            }

            if (riseRate.Value >= MinRiseRate)
            {
                ResetMinRiseRateFaultCount();
                return;
            }

            if (_MinRiseRateFaultCount < 10000)
            {
                _MinRiseRateFaultCount++;
            }

            // Initial for some debugging
            var verboseMsg = string.Format("[Bd {0}][{1}][{2} Power: {3}] " +
                "[Rise Rate: {4}][Min Rise Rate: {5}][Time Under Min Rise Rate: {6} secs] " +
                "[Max Time Allowed: {7} secs]",
                _Controller.BoardNumber,
                _Controller.Name,
                _Controller.GetStatus(""),
                _Controller.HeaterPower,
                riseRate.Value,
                MinRiseRate,
                ConvertFailCountIntoTimeSpan(_MinRiseRateFaultCount).TotalSeconds.ToString("N1"),
                ConvertFailCountIntoTimeSpan(MaxRiseRateFaultCount).TotalSeconds.ToString("N1"));

            // writing to a file is not very expensive compared to writing to a file only when errors occur
            if (VerboseLogging)
            {
                LogWriter.WriteToFile(VerboseLogFilePath, string.Concat(DateTime.Now.ToString(),
                    " - ", verboseMsg), true, true);
            }

            // The trip message shows the first and last readings of this pass; the readings are
            // non-empty here because canMonitor was true.
            if (_MinRiseRateFaultCount > MaxRiseRateFaultCount)
            {
                var first = readings.FirstOrDefault();
                var last = readings.LastOrDefault();

                SetIsSafetyTripped(true, string.Format("Rise Rate too slow: {0} ({1})", first.ToString("N0"),
                                                       last.ToString("N0")));
            }
        }

        private void CheckMinTemperature(bool canMonitor, IEnumerable<double> readings)
        {
            if (!canMonitor)
            {
                ResetMinTempFaultCount();
                return;
            }

            var avgReading = readings.Average();

            // Only an average strictly above the minimum resets; an average equal to
            // MinTemperature counts as a fault.
            if (avgReading > MinTemperature)
            {
                ResetMinTempFaultCount();
                return;
            }

            if (_MinTempFaultCount < 10000)
            {
                _MinTempFaultCount++;
            }

            // Initial for some debugging
            if (_MinTempFaultCount > 0)
            {
                var verboseMsg = string.Format("[Bd {0}][{1}] {2} Power: {3} Avg Temp: {4} Min Temp: {5} Fault Cnt: {6} Max Faults: {7}",
                    _Controller.BoardNumber,
                    _Controller.Name,
                    _Controller.GetStatus(""),
                    _Controller.HeaterPower,
                    avgReading.ToString("N2"),
                    MinTemperature.ToString(),
                    _MinTempFaultCount,
                    MaxFaultCount);
                
                // writing to a file is not very expensive compared to writing to a file only when errors occur
                if (VerboseLogging)
                {
                    LogWriter.WriteToFile(VerboseLogFilePath, String.Concat(DateTime.Now.ToString(),
                        " - ", verboseMsg), true, true);
                }
            }

            if (_MinTempFaultCount > MaxFaultCount)
            {
                SetIsSafetyTripped(true, string.Format("Min Temp Exceeded: {0} ({1})", avgReading.ToString("N0"),
                                                       MinTemperature.ToString("N0")));
            }
        }

        /// <summary>
        /// Averages the absolute change between neighbouring stored rise rates; the rates 1, 3, 2
        /// give changes 2 and 1, an average of 1.5. Any unmonitored pass or missing rise clears the
        /// history, so 80 fresh consecutive samples are needed before a check.
        /// </summary>
        private void CheckRiseRateDelta(bool canMonitor)
        {
            if (!canMonitor)
            {
                _HistoricalRiseRates.Clear();
                return;
            }

            if (!_Controller.Rise.HasValue)
            {
                _HistoricalRiseRates.Clear();
                return;
            }

            _HistoricalRiseRates.Enqueue(_Controller.Rise.Value);

            // this boolean check will prevent the following code from executing until 
            // the number of rise rates recorded has reached a count of 80
            if (!_HistoricalRiseRates.IsFull)
            {
                return;
            }

            // Eighty stored rates give 79 differences, so the list is non-empty by the time it is
            // averaged.
            double? last = null;
            var deltas = new List<double>();

            foreach (var riseRate in _HistoricalRiseRates)
            {
                if (last.HasValue)
                {
                    deltas.Add(Math.Abs(riseRate - last.Value));
                }

                last = riseRate;
            }

            var delta = deltas.Average();

            var verboseMsg = string.Format("[Bd {0}][{1}] {2} Power: {3} Avg Rise Rate Delta: {4} Max Rise Rate Delta: {5}",
                _Controller.BoardNumber,
                _Controller.Name,
                _Controller.GetStatus(""),
                _Controller.HeaterPower,
                delta.ToString("N2"),
                MaxRiseRateDelta);

            // writing to a file is not very expensive compared to writing to a file only when errors occur
            if (delta > 1 && VerboseLogging)
            {
                LogWriter.WriteToFile(VerboseLogFilePath, String.Concat(DateTime.Now.ToString(),
                    " - ", verboseMsg), true, true);
            }

            // No fault counter here: a single pass over the limit trips at once.
            if (delta > MaxRiseRateDelta)
            {
                SetIsSafetyTripped(true, "Large rise rate fluctuations detected, shutting down heater");
            }
        }

        /// <summary>
        /// Takes a baseline average on the first monitored pass. The under-10-degree test only
        /// controls logging; the trip depends on time alone, firing once more than 120 seconds pass
        /// since the baseline.
        /// </summary>
        private void CheckTotalProgress(bool canMonitor, IEnumerable<double> readings)
        {
            if (!canMonitor)
            {
                _InitialReading = null;
                _InitialReadingTimeStamp = null;

                return;
            }

            if (!_InitialReading.HasValue || !_InitialReadingTimeStamp.HasValue)
            {
                _InitialReading = readings.Average();
                _InitialReadingTimeStamp = DateTime.Now;
            }

            var currentReading = readings.Average();

            var elapsedTime = DateTime.Now - _InitialReadingTimeStamp.Value;

            if (currentReading - _InitialReading < 10) // didn't exceed within set number of seconds
            {
                var verboseMsg = string.Format("[Bd {0}][{1}] {2} Power: {3} Initial Temp: {4} Current Temp: {5} Seconds No Progress: {6}",
                    _Controller.BoardNumber,
                    _Controller.Name,
                    _Controller.GetStatus(""),
                    _Controller.HeaterPower,
                    _InitialReading.Value.ToString("N2"),
                    currentReading.ToString("N2"),
                    elapsedTime.TotalSeconds.ToString("N0"));

                // writing to a file is not very expensive compared to writing to a file only when errors occur
                if (VerboseLogging)
                {
                    LogWriter.WriteToFile(VerboseLogFilePath, String.Concat(DateTime.Now.ToString(),
                        " - ", verboseMsg), true, true);
                }
            }

            if (elapsedTime.TotalSeconds > MAX_SECONDS_NO_PROGRESS)
            {
                SetIsSafetyTripped(true, string.Format("No Progress Time Exceeded: {0} ({1})", _InitialReading.Value.ToString("N0"),
                                                       currentReading.ToString("N0")));
            }
        }

        private TimeSpan ConvertFailCountIntoTimeSpan(int failCount)
        {
            // Linear conversion: a count of 12 becomes 4.8 seconds.
            return TimeSpan.FromSeconds(UNICARD_COMM_CONVERT_COUNT_TO_SECONDS * failCount);
        }

        /// <summary>
        /// True when at least 75% of readings are below Setpoint minus 15. With setpoint 200 and
        /// readings 180, 182, 190, 170, three of four are under 185, giving 0.75, which passes.
        /// </summary>
        private bool GetAreMajorityOfReadingsUnderSetpoint(IEnumerable<double> readings)
        {
            if (readings == null || !readings.Any())
            {
                return false;
            }

            var countOfMajorityUnderSetPoint =
                readings.Count(x => x < (_Controller.Setpoint - WITHIN_SETPOINT_RANGE));

            var majorityPercentage =
                countOfMajorityUnderSetPoint/(double) readings.Count();

            if (majorityPercentage < 0.75)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The gates are checked in order and stop at the first failure. The initial delay comes
        /// first so its stopwatch starts on the very first call, whatever the other conditions are.
        /// </summary>
        private bool GetCanMonitor(IEnumerable<double> readings)
        {
            if (GetIsInitialDelay())
            {
                return false;
            }

            if (!IsSafetyEnabled)
            {
                return false;
            }

            if (IsSafetyTripped)
            {
                return false;
            }

            if (!GetIsHeaterAtFullAllowablePower())
            {
                return false;
            }

            if (GetIsPowerBelowMinMonitoringThreshold())
            {
                return false;
            }

            if (!GetAreMajorityOfReadingsUnderSetpoint(readings))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only true when power is non-zero, max is non-zero and power has reached max; with max
        /// 200, power 200 passes and power 199 does not.
        /// </summary>
        private bool GetIsHeaterAtFullAllowablePower()
        {
            if (_Controller.HeaterPower == 0)
            {
                return false;
            }

            if (_Controller.HeaterMax == 0)
            {
                return false;
            }

            if (_Controller.HeaterPower < _Controller.HeaterMax)
            {
                return false;
            }

            return true;
        }

        private bool GetIsInitialDelay()
        {
            if (!_IsInitialDelay)
            {
                return false;
            }

            if (!_InitialDelayTimer.IsRunning)
            {
                _InitialDelayTimer.Start();
            }

            // The delay ends on the first call after more than 8 seconds; until then every call
            // returns true.
            if (_InitialDelayTimer.Elapsed.TotalSeconds > INITIAL_DELAY_SECS)
            {
                _IsInitialDelay = false;
            }

            return _IsInitialDelay;
        }

        /// <summary>
        /// A threshold of zero or less turns this gate off. Otherwise power at or below the
        /// threshold blocks monitoring, so threshold 50 and power 50 block it.
        /// </summary>
        private bool GetIsPowerBelowMinMonitoringThreshold()
        {
            if (_SafetyConfig.MinMonitoringThreshold <= 0)
            {
                return false;
            }

            if (_Controller.HeaterPower > _SafetyConfig.MinMonitoringThreshold)
            {
                return false;
            }

            return true;
        }

        private void RaiseSafetyTripped(SafetyEventArgs safetyEventArgs)
        {
            // Copies the delegate to a local first, so a handler removed between the null test and
            // the call cannot cause a null invocation; the sender passed is null.
            var safetyTripped = _SafetyTripped;
            if (safetyTripped != null)
            {
                safetyTripped(null, safetyEventArgs);
            }
        }

        private void ResetMaxTempFaultCount()
        {
            _MaxTempFaultCount = 0;
        }

        private void ResetMinRiseRateFaultCount()
        {
            _MinRiseRateFaultCount = 0;
        }

        private void ResetMinTempFaultCount()
        {
            _MinTempFaultCount = 0;
        }
    }
}

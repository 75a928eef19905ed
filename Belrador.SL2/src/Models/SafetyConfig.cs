using Belrador.SL2.Interfaces;
using System;
using Belrador.MVVM.Models;
using Belrador.SL2.Models.Base;
using Belrador.SLX;

namespace Belrador.SL2.Models
{
    /// <summary>
    /// Safety limits for heated zones: temperature bounds, rise-rate checks, fault counts and
    /// logging.
    /// </summary>
    public class SafetyConfig : ISafetyConfig
    {
        /// <summary>
        /// Lowest rise-rate fault count a time span can be turned into.
        /// </summary>
        private const int DEFAULT_MAX_RISE_RATE_FAIL_COUNT = 40;
        /// <summary>
        /// Milliseconds per board communication cycle, used to turn a time span into a cycle count.
        /// </summary>
        private const double UNICARD_COMM_CYCLE = 400;

        public SafetyConfig(bool isSafetyEnabled)
        {
            IsSafetyEnabled = isSafetyEnabled;
            // This form leaves the temperature limits, rates and fault counts at zero.
            LogDirectory = "C:\\SmartLabs\\Data\\ErrorLogs\\";
        }

        /// <summary>
        /// Takes the rise-rate limit as a time span; the monitoring threshold defaults to 30 here,
        /// not 0 as in the other form.
        /// </summary>
        public SafetyConfig(bool isSafetyEnabled, 
            double minTemperature, 
            double maxTemperature,
            TimeSpan maxTimeAllowedUnderMinRiseRate,
            double minRiseRate = 2,
            int maxFaultCount = 5,
            double maxRiseRateDelta = 3.75,
            bool verboseDebugOutput = false,
            bool verboseLogging = true,
            string logDirectory = "C:\\SmartLabs\\Data\\ErrorLogs\\",
            byte minMonitoringThreshold = 30)
        {
            IsSafetyEnabled = isSafetyEnabled;
            MinTemperature = minTemperature;
            MaxTemperature = maxTemperature;
            MinRiseRate = minRiseRate;
            MaxFaultCount = maxFaultCount;
            MaxRiseRateDelta = maxRiseRateDelta;
            // For example, 20 seconds is 20000 / 400 = 50 cycles; any span under 16 seconds gives
            // the floor of 40.
            MaxRiseRateFaultCount = ConvertTimeSpanIntoFailCount(maxTimeAllowedUnderMinRiseRate, DEFAULT_MAX_RISE_RATE_FAIL_COUNT);
            VerboseDebugOutput = verboseDebugOutput;
            VerboseLogging = verboseLogging;
            LogDirectory = logDirectory;
            MinMonitoringThreshold = minMonitoringThreshold;
        }

        /// <summary>
        /// Takes the rise-rate fault count directly, with no minimum applied.
        /// </summary>
        public SafetyConfig(
            bool isSafetyEnabled,
            double minTemperature,
            double maxTemperature,
            double minRiseRate = 2,
            int maxFaultCount = 5,
            int maxRiseRateFaultCount = DEFAULT_MAX_RISE_RATE_FAIL_COUNT,
            double maxRiseRateDelta = 3.75,
            bool verboseDebugOutput = false,
            bool verboseLogging = true,
            string logDirectory = "C:\\SmartLabs\\Data\\ErrorLogs\\",
            byte minMonitoringThreshold = 0)
        {
            IsSafetyEnabled = isSafetyEnabled;
            MinTemperature = minTemperature;
            MaxTemperature = maxTemperature;
            MinRiseRate = minRiseRate;
            MaxFaultCount = maxFaultCount;
            MaxRiseRateDelta = maxRiseRateDelta;
            MaxRiseRateFaultCount = maxRiseRateFaultCount;
            VerboseDebugOutput = verboseDebugOutput;
            VerboseLogging = verboseLogging;
            LogDirectory = logDirectory;
            MinMonitoringThreshold = minMonitoringThreshold;
        }

        /// <summary>
        /// Gets a value indicating whether the safety is enabled.
        /// </summary>
        public bool IsSafetyEnabled { get; private set; }

        /// <summary>
        /// Gets the directory for safety log files.
        /// </summary>
        public string LogDirectory { get; }

        /// <summary>
        /// Gets the maximum number of faults allowed before safety is tripped.
        /// </summary>
        public int MaxFaultCount { get; private set; }

        /// <summary>
        /// Gets the maximum allowable rise rate change.
        /// </summary>
        public double MaxRiseRateDelta { get; private set; }

        /// <summary>
        /// Gets the maximum number of faults allowed for the min rise rate condition
        /// </summary>
        public int MaxRiseRateFaultCount { get; private set; }


        /// <summary>
        /// Gets the maximum allowable monitoring temperature.
        /// </summary>
        public double MaxTemperature { get; private set; }

        /// <summary>
        /// Gets the minimum temperature byte to allow monitoring.
        /// </summary>
        public byte MinMonitoringThreshold { get; private set; }

        /// <summary>
        /// Gets the minimum allowable rise rate.
        /// </summary>
        public double MinRiseRate { get; private set; }

        /// <summary>
        /// Gets the minimum temperature allowed.
        /// </summary>
        public double MinTemperature { get; private set; }

        /// <summary>
        /// Gets a value to print verbose debug output in unicard communications.
        /// </summary>
        public bool VerboseDebugOutput { get; private set; }

        /// <summary>
        /// Gets a value indicating verbose log safety info.
        /// </summary>
        public bool VerboseLogging { get; private set; }

        /// <summary>
        /// Sets a value indicating whether the safety is enabled.
        /// </summary>
        public void SetIsSafetyEnabled(bool value)
        {
            IsSafetyEnabled = value;
        }

        /// <summary>
        /// Sets the maximum number of faults allowed before safety is tripped.
        /// </summary>
        public void SetMaxFaultCount(int value)
        {
            MaxFaultCount = value;
        }

        /// <summary>
        /// Sets the maximum allowable rise rate change.
        /// </summary>
        public void SetMaxReadingDelta(double value)
        {
            MaxRiseRateDelta = value;
        }

        /// <summary>
        /// Sets the maximum number of faults allowed before safety is tripped for the rise rate condition.
        /// </summary>
        public void SetMaxRiseRateFaultCount(int value)
        {
            MaxRiseRateFaultCount = value;
        }

        /// <summary>
        /// Sets the maximum allowable monitoring temperature.
        /// </summary>
        public void SetMaxTemperature(double value)
        {
            MaxTemperature = value;
        }

        /// <summary>
        /// Sets the minimum temperature byte to allow monitoring.
        /// </summary>
        public void SetMinMonitoringThreshold(byte value)
        {
            MinMonitoringThreshold = value;
        }

        /// <summary>
        /// Sets the minimum allowable rise rate.
        /// </summary>
        public void SetMinRiseRate(double value)
        {
            MinRiseRate = value;
        }

        /// <summary>
        /// Sets the minimum temperature allowed.
        /// </summary>
        public void SetMinTemperature(double value)
        {
            MinTemperature = value;
        }

        /// <summary>
        /// Rounds the span to whole communication cycles and never returns less than the given
        /// default.
        /// </summary>
        private int ConvertTimeSpanIntoFailCount(TimeSpan timeSpan, int defaultValue)
        {
            // Convert.ToInt32 rounds to even, so 2.5 cycles becomes 2.
            var tempValue = Convert.ToInt32(timeSpan.TotalMilliseconds / UNICARD_COMM_CYCLE);
            if (tempValue < defaultValue)
            {
                tempValue = defaultValue;
            }
            return tempValue;
        }

    }
}

using System;
using System.Collections.Generic;

namespace BelradorFP.Modules.FlowRate.Models
{
    /// <summary>
    /// Flow rate (cc/min at atmosphere) from the pressure rise of a known volume: volume x rise /
    /// atmosphere / minutes. Each reading is compared with the oldest one kept, so a rate comes
    /// with every reading from the second on; the sample interval bounds the window, as readings
    /// are dropped once a newer one is a full interval old.
    /// </summary>
    public sealed class FlowRateCalculator
    {
        private readonly double _TotalVolumeML;
        private readonly double _AtmospherePsia;
        private readonly List<KeyValuePair<DateTimeOffset, double>> _Readings = new List<KeyValuePair<DateTimeOffset, double>>();

        /// <summary>
        /// Nothing is written to logDirectory.
        /// </summary>
        public FlowRateCalculator(double totalVolumeML, double atmospherePsia, double sampleIntervalSecs, string logDirectory)
        {
            _TotalVolumeML = totalVolumeML;
            _AtmospherePsia = atmospherePsia;
            SampleIntervalSec = sampleIntervalSecs;
        }

        public double SampleIntervalSec { get; }

        /// <summary>
        /// Null for the first reading, or when no rate can be formed (atmosphere not positive, no
        /// time between the readings).
        /// </summary>
        public double? CalculateFlowRate(DateTimeOffset timeStamp, double psia)
        {
            _Readings.Add(new KeyValuePair<DateTimeOffset, double>(timeStamp, psia));

            // Drop the oldest while the next one is still a full interval old.
            while (_Readings.Count > 2 && (timeStamp - _Readings[1].Key).TotalSeconds >= SampleIntervalSec)
            {
                _Readings.RemoveAt(0);
            }

            var oldest = _Readings[0];
            var minutes = (timeStamp - oldest.Key).TotalMinutes;

            if (_Readings.Count < 2 || minutes <= 0 || _AtmospherePsia <= 0)
            {
                return null;
            }

            return _TotalVolumeML * (psia - oldest.Value) / _AtmospherePsia / minutes;
        }
    }
}

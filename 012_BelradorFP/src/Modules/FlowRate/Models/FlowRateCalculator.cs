using System;
using System.Collections.Generic;

namespace BelradorFP.Modules.FlowRate.Models
{
    /// <summary>
    /// Flow rate (cc/min at atmosphere) from the pressure rise of a known volume over the sample
    /// interval: volume x rise / atmosphere / minutes. Each reading is compared with the oldest one
    /// kept that is at least one interval old, so a rate comes with every reading once the first
    /// interval has passed.
    /// </summary>
    public sealed class FlowRateCalculator
    {
        private readonly double _TotalVolumeML;
        private readonly double _AtmospherePsia;
        private readonly List<KeyValuePair<DateTimeOffset, double>> _Readings = new List<KeyValuePair<DateTimeOffset, double>>();

        /// <summary>
        /// logDirectory is where the station keeps its logs; nothing routine is written by the
        /// calculator.
        /// </summary>
        public FlowRateCalculator(double totalVolumeML, double atmospherePsia, double sampleIntervalSecs, string logDirectory)
        {
            _TotalVolumeML = totalVolumeML;
            _AtmospherePsia = atmospherePsia;
            SampleIntervalSec = sampleIntervalSecs;
        }

        public double SampleIntervalSec { get; }

        /// <summary>
        /// Null until a reading one sample interval older is at hand, or when no rate can be formed
        /// (atmosphere not positive, no time between the readings).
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

            if (_Readings.Count < 2 || minutes <= 0 || minutes * 60 < SampleIntervalSec || _AtmospherePsia <= 0)
            {
                return null;
            }

            return _TotalVolumeML * (psia - oldest.Value) / _AtmospherePsia / minutes;
        }
    }
}

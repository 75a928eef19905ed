/*
 * Keeps a sliding window of the most recent temperature readings and derives a slope across it.
 * Each SetValue pushes the reading into the window. Once the window is full, it recomputes Rise,
 * Run and Slope from the first and last readings. It then stores the value through the base. A
 * "Value" property change raises ThermoCoupleChanged. Dispose removes that self-subscription.
 */
using Prism.Events;
using System;
using Belrador.SL2.Handlers;
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;

namespace Belrador.SL2.Models
{
    internal class ThermoCouple : ComponentCalibration<ThermoCoupleEvent, ThermoCoupleEventArgs, double>
    {
        /// <summary>
        /// The queue holds readings oldest first. First() is the start of the window and Last() is
        /// the newest reading.
        /// </summary>
        private readonly Queue<double> _Readings;
        private readonly int _DefaultReadingsSize = 20;
        private bool _Disposed;

        public ThermoCouple(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
            _Readings = new Queue<double>(_DefaultReadingsSize);
            TemperatureReadingsSize = _DefaultReadingsSize;
            PropertyChanged += ThermoCouple_PropertyChanged;
        }

        internal event ThermoCoupleChangedEventHandler ThermoCoupleChanged;

        /// <summary>
        /// These stay null until the window first fills. After that they keep their last computed
        /// values and are never reset.
        /// </summary>
        public double? Rise { get; private set; }
        public double? Run { get; private set; }
        public double? Slope { get; private set; }

        public int TemperatureReadingsSize { get; private set; }
        public void SetTemperatureReadingsSize(int value)
        {
            // If this shrinks the window, the existing readings are not trimmed here. The next
            // AddValue call removes readings until the queue fits the new size.
            TemperatureReadingsSize = value;
        }

        public override bool SetValue(double value)
        {
            AddValue(value);
            // The slope is computed before the base stores the value, so Slope already reflects
            // the new reading when ThermoCoupleChanged fires.
            GetSlope();
            return base.SetValue(value);
        }

        /// <summary>
        /// The caller gets a copy, so changes to it do not affect the internal window.
        /// </summary>
        internal Queue<double> TemperatureReadings()
        {
            return new Queue<double>(_Readings.ToArray());
        }

        private void AddValue(double value)
        {
            // A while loop rather than a single Dequeue lets the window shrink by several readings
            // after the size is reduced.
            while (_Readings.Count >= TemperatureReadingsSize)
                _Readings.Dequeue();

            _Readings.Enqueue(value);
        }

        private double CalcSlope(Point p1, Point p2)
        {
            Rise = p2.Y - p1.Y;
            Run = p2.X - p1.X;

            // Example: first reading 100, last 110, 20 readings gives Rise 10, Run 19 and Slope
            // 10/19. A zero Rise gives Slope 0.
            return (Rise == 0) ? 0 : (double)Rise / (double)Run;
        }

        private void GetSlope()
        {
            // If the window size is raised, Slope keeps its old value until enough new readings
            // arrive to fill the larger window.
            if (_Readings.Count < TemperatureReadingsSize)
                return;
            
            var p1 = new Point(0, _Readings.First());
            // X is the index of the last reading, so Run is the window size minus one.
            var p2 = new Point(_Readings.Count - 1, _Readings.Last());
            Slope = CalcSlope(p1, p2);           
        }

        private void RaiseThermocoupleChanged()
        {
            ThermoCoupleChanged?.Invoke(this, Value);
        }

        /// <summary>
        /// Only an exact "Value" property change raises ThermoCoupleChanged. Other property names
        /// are ignored.
        /// </summary>
        private void ThermoCouple_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (0 == string.Compare(e.PropertyName, "Value"))
                RaiseThermocoupleChanged();
        }

        #region IDisposable stuff

        /// <summary>
        /// The _Disposed flag ensures the handler is detached only once. The base Dispose is still
        /// called every time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    PropertyChanged -= ThermoCouple_PropertyChanged;
                }
                _Disposed = true;
            }
            base.Dispose(disposing);
        }

        #endregion IDisposable stuff
    }
}

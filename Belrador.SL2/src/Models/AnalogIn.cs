/*
 * Models one analog input channel. The raw reading is kept in DAC. It is then converted to a
 * pressure scaled by SensorRange, to a voltage, or left unchanged, and the result is passed to the
 * calibration base's SetValue. The two flag setters keep at most one of IsPressureSensor and
 * IsVoltageSensor true.
 */
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Belrador.SLX.Events.Handlers;
using Prism.Events;
using System;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
    [DebuggerStepThrough]
    internal class AnalogIn 
        : ComponentCalibration<AnalogInEvent, AnalogInEventArgs, double>, IAnalogInConfig
    {
        public AnalogIn(IEventAggregator eventAggregator, byte boardNumber, string key, string name, bool virtualComponent = false)
            : base(eventAggregator, boardNumber, key, name)
        {
            SetIsVirtualComponent(virtualComponent);

            IsPressureSensor = false;
        }
        internal double DAC { get; private set; }
        public bool IsPressureSensor { get; private set; }
        public bool IsVoltageSensor { get; private set; }

        private double CalculatePressure(double value)
        {
            // Treats the raw value as a fraction of 4096 counts, then rounds to four decimals:
            // 2048 with SensorRange 100 gives 0.5 × 100 = 50. SensorRange stays 0 until
            // SetSensorRange is called, and until then every pressure is 0.
            return Math.Round((value / 4096) * SensorRange, 4);
        }

        private double CalculateVoltage(double value)
        {
            // Divides by 1000 and rounds to four decimals, so 3300 becomes 3.3.
            return Math.Round(value / 1000, 4);
        }

        public override bool SetValue(double value)
        {
            // Stored before conversion, so DAC holds the unconverted input whichever branch runs
            // below.
            DAC = value;

            // The pressure check comes first, but the setters never let both flags be true.
            if (IsPressureSensor)
            {
                return base.SetValue(CalculatePressure(value));
            }
            else if (IsVoltageSensor)
            {
                return base.SetValue(CalculateVoltage(value));
            }

            return base.SetValue(value);
        }

        public double SensorRange { get; private set; }
        public void SetSensorRange(double value)
        {
            SensorRange = value;
        }

        public void SetIsPressureSensor(bool value)
        {
            if(value)
            { 
                IsVoltageSensor = false;
            }
            IsPressureSensor = value;
        }

        public void SetIsVoltageSensor(bool value)
        {
            if (value)
            {
                IsPressureSensor = false;
            }
            IsVoltageSensor = value;
        }
    }
}

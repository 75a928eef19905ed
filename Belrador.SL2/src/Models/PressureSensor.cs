/*
 * Converts raw readings before storing them. SetValue records the raw input in DAC, then stores
 * either the raw value unchanged in DAC mode, or the result of Calculate. Calculate uses a custom
 * function if one is set, otherwise a linear scale. The linear scale is value / 4096 times
 * SensorRange, rounded to four decimals. Calling SetSensorRange switches back to the linear scale.
 */
using Belrador.SL2.Interfaces;
using Belrador.SLX.Events;
using Prism.Events;
using System;
using Belrador.SL2.Models.Base;

namespace Belrador.SL2.Models
{
    internal class PressureSensor : ComponentCalibration<PressureSensorEvent, PressureSensorEventArgs, double>, IPressureSensorConfig
    {
        private Func<double, double> _CustomCalculate;
        private bool _UseCustomCalculate;

        public PressureSensor(IEventAggregator eventAggregator, byte boardNumber, string key, string name, bool virtualComponent = false)
            : base(eventAggregator, boardNumber, key, name)
        {
            SetIsVirtualComponent(virtualComponent);
            // The sensor range starts at 50. This call also leaves custom calculation off.
            SetSensorRange(50f);
        }

        internal double DAC { get; private set; }

        private double Calculate(double value)
        {
            if (_UseCustomCalculate)
            {
                return _CustomCalculate(value);
            }

            // Example: a raw 2048 with range 50 gives 2048 / 4096 × 50 = 25.
            return Math.Round(((value / 4096) * SensorRange), 4);
        }

        public override bool SetValue(double value)
        {
            DAC = value;

            // DAC is updated even in DAC mode. DAC mode takes priority over any custom function.
            return IsDACValue ? base.SetValue(value) :  base.SetValue(Calculate(value));
        }    

        #region Implementation of IPressureSensorConfig

        public void SetCustomCalculate(Func<double, double> customCalculate)
        {
            // A null argument disables custom calculation before throwing, so a previously set
            // function stops being used.
            if (null == customCalculate)
            {
                _UseCustomCalculate = false;
                throw new ArgumentNullException("customCalculate", "calculate function cannot be null");
            }

            _CustomCalculate = customCalculate;
            _UseCustomCalculate = true;
        }

        public double SensorRange { get; private set; }

        public void SetSensorRange(double value)
        {
            SensorRange = value;
            // Setting a range cancels any custom function. SetCustomCalculate must therefore be
            // called after SetSensorRange for the custom function to take effect.
            _UseCustomCalculate = false;           
        }

        public bool IsDACValue { get; private set; }

        public void UseDacValue(bool value)
        {
            IsDACValue = value;
        }

        #endregion Implementation of IPressureSensorConfig
    }
}

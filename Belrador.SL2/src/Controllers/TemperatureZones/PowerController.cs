/*
 * Adjusts a temperature zone's heater power offset from a window of recent readings. Control
 * records the window's max, min and spread, ticks a countdown, then walks an ordered chain of
 * checks that either exit or apply one step to a running offset. UpdateOffset sends the new total
 * to the zone controller and re-arms the countdown, so no further change happens until later
 * Control calls have worked it down to zero. ClearOffset resets the total without touching the
 * countdown.
 */
using System.Collections.Generic;
using System.Linq;

using Prism.Events;

using Belrador.MVVM.Models.Base;

namespace Belrador.SL2.Controllers.TemperatureZones
{
    internal class PowerController : EventAggregatorBase
    {
        /// <summary>
        /// Control calls left before another offset change is allowed; set to the zone's readings
        /// size on each change.
        /// </summary>
        private int _CountDown;
        private readonly TemperatureZoneController _Controller;
        private bool _IsHeaterCooling;
        private bool _IsHeaterOn;
        private double _OscillationRange;
        /// <summary>
        /// Running total sent to the zone controller; each accepted step is added to it.
        /// </summary>
        private int _Offset;
        private double _TemperatureReadingsMax;
        private double _TemperatureReadingsMin;

        public PowerController(IEventAggregator eventAggregator, TemperatureZoneController controller) : base(eventAggregator)
        {
            _Controller = controller;
        }

        internal void ClearOffset()
        {
            _Offset = 0;
        }

        internal void Control(Queue<double> readings)
        {
            // When the controller is disabled, nothing is recorded and the countdown does not
            // tick.
            if (!_Controller.HeaterConfig.IsControllerEnabled)
            {
                return;
            }

            _IsHeaterOn = GetIsHeaterOn(readings);
            _IsHeaterCooling = GetIsHeaterCooling(readings);
            _TemperatureReadingsMax = readings.Max();
            _TemperatureReadingsMin = readings.Min();

            _OscillationRange = GetOscillationRange();

            // Ticks before the early exits below, so a pending lockout keeps running while the
            // heater is far from setpoint.
            if (_CountDown > 0)
            {
                _CountDown--;
            }

            if (_Controller.IsDefaultSetpointValue)
            {
                return;
            }

            if (_IsHeaterOn)
            {
                return;
            }

            if (_IsHeaterCooling)
            {
                return;
            }

            // Order matters: a spread of 12 takes -2 here and never reaches the -1 branch below.
            if (GetIsOscillating() && _OscillationRange >= 10)
            {
                UpdateOffset(-2);
                return;
            }

            if (GetIsOscillating() && _OscillationRange >= 5)
            {
                UpdateOffset(-1);
                return;
            }

            // A small swing around setpoint counts as settled and leaves the offset alone.
            if (GetIsOscillating() && _OscillationRange < 5)
            {
                return;
            }

            if (AllReadingsAboveSetpoint())
            {
                UpdateOffset(-1);
                return;
            }

            if (AllReadingsBelowSetpoint())
            {
                UpdateOffset(+1);
                return;
            }

            // Reached only when not oscillating and the window is neither wholly 2 above nor
            // wholly 2 below setpoint.
            if (_Controller.Value > _Controller.Setpoint && _OscillationRange > 15)
            {
                UpdateOffset(-5);
                return;
            }
        }

        private bool AllReadingsAboveSetpoint()
        {
            // Example: with setpoint 100, a minimum of 102 gives true.
            return _TemperatureReadingsMin >= _Controller.Setpoint + 2;
        }

        private bool AllReadingsBelowSetpoint()
        {
            return _TemperatureReadingsMax <= _Controller.Setpoint - 2;
        }

        private bool GetIsHeaterCooling(Queue<double> value)
        {
            var x = 0;
            foreach (var d in value)
            {
                if (d > _Controller.Setpoint + 10)
                {
                    x++;
                }
            }

            // Example: 6 of 8 readings above setpoint+10 gives 0.75, so true. An empty queue gives
            // NaN here, which is false, but Max in Control then throws.
            if ((double)x / value.Count() >= .75)
            {
                return true;
            }

            return false;
        }

        private bool GetIsHeaterOn(Queue<double> value)
        {
            var x = 0;
            foreach (var d in value)
            {
                if (d < _Controller.Setpoint - 10)
                {
                    x++;
                }
            }

            if ((double)x / value.Count() >= .75)
            {
                return true;
            }

            return false;
        }

        private bool GetIsOscillating()
        {
            // Needs the current value above setpoint-10 and a window whose max is above setpoint
            // and whose min is at or below it.
            if (_Controller.Value > _Controller.Setpoint - 10
                && _TemperatureReadingsMax > _Controller.Setpoint
                && _TemperatureReadingsMin <= _Controller.Setpoint)
            {
                return true;
            }

            return false;
        }

        private double GetOscillationRange()
        {
            return _TemperatureReadingsMax - _TemperatureReadingsMin;
        }

        private void UpdateOffset(int offset)
        {
            // A step arriving during the lockout is dropped, not queued.
            if (_CountDown != 0)
            {
                return;
            }

            _CountDown = _Controller.TemperatureReadingsSize;
            _Offset += offset;
            _Controller.SetHeaterPowerOffset(_Offset);
        }
    }
}

/*
 * Joins one heater and one thermocouple into a zone and owns the SafetyController and
 * PowerController that read this zone's properties. Control takes one set of thermocouple readings
 * and passes it first to the power controller, then to the safety controller. When the safety
 * controller reports a trip, the handler forces the heater off and keeps the message. While safety
 * is enabled and tripped, the double setpoint and heater-max setters refuse new values and apply
 * that shutdown again. Setters clear the power controller's offset when a value changes and the
 * heater's controller is enabled.
 */
using System;
using Belrador.Common.Functions.Mathematics;
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models;
using Belrador.SL2.Models.Base;
using Belrador.MVVM.Models;
using Belrador.MVVM.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;
using Range = Belrador.Common.Functions.Mathematics.Range;

namespace Belrador.SL2.Controllers.TemperatureZones
{
    internal class TemperatureZoneController : EventAggregatorBase, ISafetyTripListener, ISafetyTripInfo, INotifySafetyTripped, ITemperatureZoneController<double>, ITemperatureZoneController<bool>
    {
        /// <summary>
        /// Handlers go straight onto the safety controller's event. The zone's own handler is added
        /// in the constructor, so it runs before any outside subscriber.
        /// </summary>
        event EventHandler<SafetyEventArgs> Interfaces.INotifySafetyTripped.SafetyTripped
        {
            add { _SafetyTrip.SafetyTripped += value; }
            remove { _SafetyTrip.SafetyTripped -= value; }
        }

        /// <summary>
        /// Setpoint written to the heater on every shutdown path, alongside a heater max of 0.
        /// </summary>
        private const double SHUTDOWN_TEMP = -220;

        private readonly Heater _Heater;
        private readonly PowerController _PowerController;

        private readonly Range _Range;
        private readonly SafetyController _SafetyController;
        private readonly ThermoCouple _ThermoCouple;

        private readonly INotifySafetyTripped _SafetyTrip;


        public TemperatureZoneController(IEventAggregator eventAggregator, byte boardNumber, string name, Heater heater, ThermoCouple thermocouple)
            : base(eventAggregator)
        {
            Name = name;
            BoardNumber = boardNumber;

            _Heater = heater;
            _ThermoCouple = thermocouple;
            // Both child controllers get this instance while it is still being built; they read
            // Rise, HeaterPower, HeaterMax and Setpoint from it during Control.
            _SafetyController = new SafetyController(eventAggregator, this);
            _SafetyTrip = _SafetyController;
            _PowerController = new PowerController(eventAggregator, this);
            _Range = new Range();

            _SafetyTrip.SafetyTripped += _SafetyTrip_SafetyTripped;

            IsDefaultSetpointValue = true;
        }

        public string SafetyMessage { get; private set; }

        /// <summary>
        /// The event is also raised on ResetSafety with a false state; the IsSafetyTripped test
        /// makes that a no-op here, and SafetyMessage keeps the last trip text.
        /// </summary>
        private void _SafetyTrip_SafetyTripped(object sender, SafetyEventArgs e)
        {
            if (_SafetyController.IsSafetyTripped)
            {
                // Writes to the heater directly, so this shutdown does not clear the power
                // controller offset.
                SafetyShutDown();
                SafetyMessage = e.ToString();
            }
        }


        public bool IsSafetyTripped { get { return _SafetyController.IsSafetyTripped; } }

        public byte BoardNumber { get; private set; }

        public string DebugStatus
        {
            get
            {
                return string.Format("{0}: {1} ({2}) M:{3} C1:{4} C2:{5} C3:{6} O:{7} ALIAS:{8}",
                                     Name,
                                     Value.ToString("N0"),
                                     Setpoint.ToString("N0"),
                                     HeaterMax.ToString("N0"),
                                     _Heater.C1.ToString("N0"),
                                     _Heater.C2.ToString("N0"),
                                     _Heater.C3.ToString("N0"),
                                     _Heater.HeaterPowerOffset.ToString("N0"),
                                     SetpointAlias.ToString("N0"));
            }
        }

        string ITemperatureZoneController<double>.DebugStatus { get { return DebugStatus; } }

        public int HeaterPowerOffset { get { return _Heater.HeaterPowerOffset; } }

        public bool IsSafetyEnabled { get { return _SafetyController.IsSafetyEnabled; } }

        public string Name { get; private set; }

        bool IComponentValue<bool>.Value { get { return ((IComponentValue<bool>)_Heater).Value; } }

        internal IHeaterConfig HeaterConfig { get { return _Heater.HeaterConfig; } }

        internal byte HeaterMax { get { return _Heater.HeaterMax.Value; } }

        internal byte HeaterPower { get { return _Heater.HeaterPower.Value; } }

        /// <summary>
        /// Status of the formal setpoint's value setting.True means that the user never changed the Setpoint value.  The first call to the SetSetpoint method with a non-zero value will mark this as false. 
        /// </summary>
        internal bool IsDefaultSetpointValue { get; private set; }

        /// <summary>
        /// This is a stateful value, which must be explicitly changed by changing this property.  While this property is true, setpoints submitted will not even go out to the drumlin, however, a state is kept that gives the user the most recently submitted non-setpoint value when EnableSetpointAlias is called again.
        /// </summary>
        internal bool IsSetpointAliasEnabled { get { return _Heater.SetpointAliasEnable.Value; } }

        internal double? Rise { get { return _ThermoCouple.Rise; } }

        internal double Setpoint { get { return _Heater.Value; } }

        internal double SetpointAlias { get { return _Heater.SetpointAlias.Value; } }

        internal int TemperatureReadingsSize { get { return _ThermoCouple.TemperatureReadingsSize; } }

        double IComponentValue<double>.Value { get { return _ThermoCouple.Value; } }

        public void DisableSetpointAlias()
        {
            _Heater.SetpointAliasEnable.SetValue(false);
        }

        public void EnableSetpointAlias()
        {
            _Heater.SetpointAliasEnable.SetValue(true);
        }

        public string GetStatus()
        {
            return string.Format("{0} {1} ({2})",
                Name,
                _ThermoCouple.Value.ToString("N0"),
                _Heater.Value.ToString("N0"));
        }

        public string GetStatus(string prefix)
        {
            return string.Format("{0} {1} ({2})",
                prefix,
                _ThermoCouple.Value.ToString("N0"),
                _Heater.Value.ToString("N0"));
        }

        public bool IsCooling(double offset = 0)
        {
            return (_Heater.Value + offset) < _ThermoCouple.Value;
        }

        public bool IsHeating(double offset = 0)
        {
            return (_Heater.Value + offset) > _ThermoCouple.Value;
        }

        /// <summary>
        /// Checks the thermocouple value against the setpoint plus or minus the window; setpoint
        /// 200 with window 5 tests 195 to 205. The one shared _Range has its bounds overwritten on
        /// every call.
        /// </summary>
        public bool IsWithinSetpointRange(double absoluteWindow, bool isInclusive)
        {
            if (absoluteWindow < 0)
            {
                throw new ArgumentOutOfRangeException("absoluteWindow");
            }

            var min = Setpoint - absoluteWindow;
            var max = Setpoint + absoluteWindow;

            _Range.SetMin(min);
            _Range.SetMax(max);

            if (!_Range.IsValid())
            {
                throw new ArgumentOutOfRangeException("_Range");
            }

            return _Range.ContainsValue(Value, isInclusive);
        }

        /// <summary>
        /// Uses the given bounds as they are, without the setpoint, and throws when the shared
        /// range reports them invalid.
        /// </summary>
        public bool IsWithinSetpointRange(double min, double max, bool isInclusive)
        {
            _Range.SetMin(min);
            _Range.SetMax(max);

            if (!_Range.IsValid())
            {
                throw new ArgumentOutOfRangeException("_Range");
            }

            return _Range.ContainsValue(Value, isInclusive);
        }

        public void Refresh()
        {
            _Heater.Refresh();
            _ThermoCouple.Refresh();
        }

        public void ResetSafety()
        {
            _SafetyController.ResetSafety();
        }

        /// <summary>
        /// While tripped this reapplies the shutdown and returns false instead of storing the
        /// value.
        /// </summary>
        public bool SetHeaterMax(byte value)
        {
            if (IsSafetyEnabled && IsSafetyTripped)
            {
                SafetyShutDown();
                return false;
            }

            var hasValueChanged =
                _Heater.HeaterMax.SetValue(value);

            if (hasValueChanged && _Heater.IsControllerEnabled)
            {
                _PowerController.ClearOffset();
            }

            return hasValueChanged;
        }

        public void SetHeaterPowerOffset(int value)
        {
            _Heater.SetHeaterPowerOffset(value);
        }

        internal double Value { get { return _ThermoCouple.Value; } }

        /// <summary>
        /// The heater max result is ignored; the return value reflects only the setpoint change.
        /// </summary>
        public bool SetSetpoint(double value, byte heaterMax)
        {
            SetHeaterMax(heaterMax);
            return SetSetpoint(value);
        }

        private void SafetyShutDown()
        {
            _Heater.HeaterMax.SetValue(0);
            _Heater.SetValue(SHUTDOWN_TEMP);
        }

        
        public bool SetSetpoint(double value)
        {
            if (IsSafetyEnabled && IsSafetyTripped)
            {
                SafetyShutDown();
                return false;
            }

            // Flips only on the first move from a setpoint of 0 to a non-zero value and never
            // flips back.
            if (IsDefaultSetpointValue && Setpoint == 0 && value != 0)
            {
                IsDefaultSetpointValue = false;
            }

            var hasValueChanged =
                _Heater.SetValue(value);

            // A changed setpoint restarts the power controller's offset, but only while the
            // heater's controller is enabled.
            if (hasValueChanged && _Heater.IsControllerEnabled)
            {
                _PowerController.ClearOffset();
            }

            return hasValueChanged;
        }

        public bool SetSetpoint(bool value)
        {
            // Goes straight to the heater's bool setter, with neither the trip check nor the
            // offset clearing used by the double path.
            return ((IComponentSetValue<bool>)_Heater).SetValue(value);
        }

        public bool SetSetpoint(bool value, byte heaterMax)
        {
            SetHeaterMax(heaterMax);
            return ((IComponentSetValue<bool>)_Heater).SetValue(value);
        }

        public bool SetSetpointAlias(double value)
        {
            return _Heater.SetpointAlias.SetValue(value);
        }

        bool IComponentSetValue<bool>.SetValue(bool value)
        {
            return SetSetpoint(value);
        }

        bool IComponentSetValue<double>.SetValue(double value)
        {
            return SetSetpoint(value);
        }

        /// <summary>
        /// Goes through the guarded setters; while tripped, each of them performs SafetyShutDown
        /// and returns false, which leaves the heater in the same state.
        /// </summary>
        public void ShutDownHeater()
        {
            SetHeaterMax(0);
            SetSetpoint(SHUTDOWN_TEMP);
        }

        public void TurnOffHeater(double setpoint = 0)
        {
            SetHeaterMax(0);
            SetSetpoint(setpoint);
        }

        /// <summary>
        /// One reading set serves both controllers, so power control acts on this pass before the
        /// safety checks run.
        /// </summary>
        internal void Control()
        {
            var readings = _ThermoCouple.TemperatureReadings();

            _PowerController.Control(readings);
            _SafetyController.Control(readings);
        }

        internal void SetHeaterConfig(HeaterConfig value)
        {
            _Heater.SetHeaterConfig(value);
        }

        internal void SetSafetyConfig(SafetyConfig value)
        {
            _SafetyController.SetSafetyConfig(value);
        }
    }
}

/*
 * Contracts for configuring Unicard components: display names, virtual flags, analog-in, pressure
 * and voltage sensor settings, heater coefficients and temperature zone type. Each config
 * interface pairs read-only properties with explicit Set methods instead of property setters. The
 * internal IBitBdn gathers the zone values the heater output is computed from.
 */
using System;

using Belrador.SL2.Enums;
using Belrador.SL2.Models;
using Belrador.SL2.Models.Base;

namespace Belrador.SL2.Interfaces
{
    public interface IUnicardComponent : IComponentBase
    {
        IComponentSetValue<string> DisplayName { get; }
    }

    /// <summary>
    /// Lets callers tell board-backed components from virtual ones, which the I/O map declares
    /// through its IVirtualX interfaces.
    /// </summary>
    public interface IVirtualUnicardComponent
    {
        bool IsVirtualComponent { get; }
    }

    public interface IAnalogInConfig
    {
        bool IsPressureSensor { get; }
        bool IsVoltageSensor { get; }
        double SensorRange { get; }
        void SetSensorRange(double value);
        void SetIsPressureSensor(bool value);
        void SetIsVoltageSensor(bool value);
    }

    public interface IPressureSensorConfig
    {
        double SensorRange { get; }
        bool IsDACValue { get; }
        void SetSensorRange(double value);
        void UseDacValue(bool value);
        void SetCustomCalculate(Func<double, double> customCalculate);
    }

    public interface IVoltageSensorConfig
    {
        double ValueMultiple { get; }
        void SetValueMultiple(double value);
    }

    public interface IHeaterConfig
    {
        bool IsControllerEnabled { get; }
        double C1 { get; }
        double C2 { get; }
        /// <summary>
        /// The same C1 to C3 reappear in IBitBdn as inputs to the heater output.
        /// </summary>
        double C3 { get; }
    }

    public interface ITemperatureZoneConfig
    {
        TemperatureZoneTypes TemperatureZoneType { get; }
        void SetHeaterConfig(HeaterConfig value);
        void SetSafetyConfig(SafetyConfig value);
        /// <summary>
        /// The type chosen here decides how the heater output is made; for example, a Cryo or Pid
        /// zone always sends HeaterMax.
        /// </summary>
        void SetTemperatureZoneType(TemperatureZoneTypes value);
    }

    /// <summary>
    /// The zone values BitBdn computes the heater output from.
    /// </summary>
    internal interface IBitBdn
    {
        byte HeaterMax { get; }
        double Actual { get; }
        double Setpoint { get; }
        double VT1 { get; }
        double VT2 { get; }
        double C1 { get; }
        double C2 { get; }
        double C3 { get; }
    }
}

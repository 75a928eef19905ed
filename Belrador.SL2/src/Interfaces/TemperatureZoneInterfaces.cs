/*
 * Contracts for temperature zones and their safety trips. A read-only view exposes a zone's
 * setpoint, heater max and power, safety state, setpoint alias and status, and the full zone adds
 * a controller that can set the heater max and setpoint. Safety trip info can be queried across
 * all boards, by board number, or by board number and heater name. ISafetyConfig holds the
 * temperature, rise-rate and fault-count limits and the logging options for safety checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;

namespace Belrador.SL2.Interfaces
{
    public interface ITemperatureZoneReadOnly<T> : IComponentValue<T>, INotifyPropertyChanged
    {
        /// <summary>
        /// Read as T, although the controller's SetSetpoint always takes a double.
        /// </summary>
        T Setpoint { get; }
        byte HeaterMax { get; }
        byte HeaterPower { get; }
        bool IsSafetyTripped { get; }
        bool IsSetpointAliasEnabled { get; }
        double SetpointAlias { get; }
        string Status { get; }
    }

    public interface ITemperatureZone<T> : ITemperatureZoneReadOnly<T>
    {
        ITemperatureZoneController<T> Controller { get; }
    }

    public interface ITemperatureZoneController<T> : IComponentSetValue<T>
    {
        string DebugStatus { get; }
        /// <summary>
        /// Both setters report through their bool result instead of throwing.
        /// </summary>
        bool SetHeaterMax(byte value);
        bool SetSetpoint(double value);
    }

    public interface INotifySafetyTripped
    {
        event EventHandler<SafetyEventArgs> SafetyTripped;
    }

    public interface ISafetyTripInfo
    {
        byte BoardNumber { get; }
        string Name { get; }
        bool IsSafetyEnabled { get; }
        bool IsSafetyTripped { get; }
        string SafetyMessage { get; }
    }

    /// <summary>
    /// Marks a zone or controller that watches for safety trips.
    /// </summary>
    public interface ISafetyTripListener
    {
    }

    /// <summary>
    /// Disposable, so whoever creates it must dispose it.
    /// </summary>
    public interface ISafetyTrips : IDisposable
    {
        string Name { get; }
        IEnumerable<ISafetyTripInfo> AllSafetyTripInfo { get; }
        bool IsAnySafetyTripped { get; }
        IEnumerable<ISafetyTripInfo> GetAllSafetyTripInfoByBoardNumber(byte boardNumber);
        /// <summary>
        /// A trip is found by board number and heater name together, matching BoardNumber and Name
        /// on ISafetyTripInfo.
        /// </summary>
        ISafetyTripInfo GetSafetyTripInfoByBoardNumberAndHeaterName(byte boardNumber, string heaterName);
    }

    public interface ISafetyConfig
    {
        bool IsSafetyEnabled { get; }
        string LogDirectory { get; }
        int MaxFaultCount { get; }
        double MaxRiseRateDelta { get; }
        int MaxRiseRateFaultCount { get; }
        double MaxTemperature { get; }
        byte MinMonitoringThreshold { get; }
        double MinRiseRate { get; }
        double MinTemperature { get; }
        bool VerboseDebugOutput { get; }
        bool VerboseLogging { get; }
    }
}

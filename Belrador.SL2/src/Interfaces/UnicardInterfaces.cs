/*
 * Declares the contracts of a Unicard board and its controller. A comport item pairs a device name
 * with a board number and a port byte, and IComports finds one by either the name or the board
 * number. Components are fetched by mapped name, with the calling member's name as the default.
 * Their value types match the per-kind event args: byte for analog outputs, bool for switches, int
 * for valve positions and double for readings. Small notification interfaces are bundled with a
 * board number by IUnicardDataEvents and IUnicardCommunicationEvents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Prism.Events;

using Belrador.Common.Communication;
using Belrador.Common.Enums;
using Belrador.SL2.Models;
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events.Handlers;

namespace Belrador.SL2.Interfaces
{
    public interface IComportItem
    {
        string DeviceName { get; }
        byte BoardNumber { get; }
        byte Comport { get; }
    }

    /// <summary>
    /// The two GetComportItem overloads differ only by key type, so a constant such as 1 binds to
    /// the byte (board number) overload and a string binds to the device-name one.
    /// </summary>
    public interface IComports
    {
        List<ComportItem> GetComportItems();
        ComportItem GetComportItem(string deviceName);
        ComportItem GetComportItem(byte boardNumber);
    }

    /// <summary>
    /// The GC attached to the board; its type decides the GC-ready contact type.
    /// </summary>
    public interface IGCConfiguration : INotifyPropertyChanged
    {
        GCType GCType { get; }
    }

    /// <summary>
    /// Collects what a board needs from its host: its number, the event aggregator, the I/O map and
    /// three directories.
    /// </summary>
    public interface IUnicardParameters
    {
        byte BoardNumber { get; }
        IEventAggregator EventAggregator { get; }
        MapBase Map { get; }
        string SettingsDirectory { get; }
        string CalibrationDirectory { get; }
        string LogDirectory { get; }
    }

    public interface INotifyDataProcessed
    {
        event DataProcessedEventHandler DataProcessed;
    }

    public interface INotifyDataReceived
    {
        event DataReceivedEventHandler DataReceived;
    }

    public interface IDataProcessed
    {
        bool IsDataProcessed { get; }
    }

    public interface IDataReceived
    {
        bool IsDataReceived { get; }
    }

    /// <summary>
    /// Pairs both data events with their current flags and the owning board, so one reference
    /// serves a subscriber that also needs the present state.
    /// </summary>
    public interface IUnicardDataEvents : INotifyDataProcessed, INotifyDataReceived, IDataProcessed, IDataReceived
    {
        byte BoardNumber { get; }
    }

    public interface IUnicardCommunicationEvents : ICommunication, INotifyCommunicationChanged
    {
        byte BoardNumber { get; }
    }

    /// <summary>
    /// Component lookups by mapped name; a property getter may pass its own name.
    /// </summary>
    public interface IUnicardComponents
    {
        /// <summary>
        /// With no argument the compiler passes the calling member's name, so a property named Oven
        /// that calls GetAnalogIn() looks up "Oven"; an explicit name overrides that.
        /// </summary>
        ICalibration<double> GetAnalogIn([CallerMemberName] string name = null);
        /// <summary>
        /// Gives the values without their names, and a ValueCollection offers no way to add or
        /// remove entries.
        /// </summary>
        Dictionary<string, ICalibration<double>>.ValueCollection GetAnalogIns();
        IComponentSetValue<byte> GetAnalogOut([CallerMemberName] string name = null);
        /// <summary>
        /// The leading bool keeps this overload apart from the byte one: GetAnalogOut() binds to
        /// the byte overload and GetAnalogOut(true) to this bool-valued one, while the name still
        /// defaults to the caller's.
        /// </summary>
        IComponentSetValue<bool> GetAnalogOut(bool isValve, [CallerMemberName] string name = null);
        IComponentValue<bool> GetGCIn([CallerMemberName] string name = null);
        IComponentSetValue<bool> GetGCOut([CallerMemberName] string name = null);
        IComponentSetValue<bool> GetMPOSBit([CallerMemberName] string name = null);
        IComponentSetValue<bool> GetLED([CallerMemberName] string name = null);
        IComponentSetValue<int> GetMultiPositionValve([CallerMemberName] string name = null);
        ICalibration<double> GetPressureSensor([CallerMemberName] string name = null);
        Dictionary<string, ICalibration<double>>.ValueCollection GetPressureSensors();
        IComponentSetValue<bool> GetSolenoid([CallerMemberName] string name = null);
        Dictionary<string, IComponentSetValue<bool>>.ValueCollection GetSolenoids();
        ITemperatureZone<double> GetTemperatureZone([CallerMemberName] string name = null);
        ITemperatureZone<bool> GetTemperatureZone(bool isValve, [CallerMemberName] string name = null);
        Dictionary<string, ITemperatureZone<double>>.ValueCollection GetTemperatureZones();
        IComponentSetValue<bool> GetTwoPosValve([CallerMemberName] string name = null);
        Dictionary<string, IComponentSetValue<bool>>.ValueCollection GetTwoPosValves();
        ICalibration<double> GetVoltageSensor([CallerMemberName] string name = null);
        /// <summary>
        /// Unlike the getters, the name has no caller-name default and must be passed.
        /// </summary>
        void RefreshComponent(string name);
    }

    /// <summary>
    /// IsDataProcessed and IsDataReceived are declared here directly rather than through
    /// IDataProcessed and IDataReceived, so an implementer is not thereby an IUnicardDataEvents,
    /// which also needs BoardNumber.
    /// </summary>
    public interface IUnicardController : IUnicardComponents, INotifyCommunicationChanged, INotifyDataProcessed, INotifyDataReceived, IDisposable
    {
        bool IsCommunicating { get; }
        bool IsDataProcessed { get; }
        bool IsDataReceived { get; }
        IComports Comports { get; }
        ISafetyTrips SafetyTrips { get; }
        void Refresh();
        void SaveCalibrationData();
        void SendLinkActive();
        void ShutDown();
    }
}

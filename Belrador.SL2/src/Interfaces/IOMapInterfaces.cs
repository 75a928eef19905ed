/*
 * Declares the board's channels as properties, grouped by kind: analog inputs and outputs,
 * pressure and voltage sensors, solenoids, temperature zones, GC in and out contacts, MPOS bits,
 * LEDs, a multi-position valve and two-position valves. Measured channels expose calibration
 * set-values of double, while analog outputs and zones expose component set-values. Digital lines
 * are plain bool properties, and the multi-position valve is a single int. Each group that has
 * virtual channels inherits its IVirtualX counterpart, so one interface yields both the real and
 * the virtual members.
 */
using Belrador.SL2.Models.Base;

namespace Belrador.SL2.Interfaces
{
    // The board's I/O map. Property names are the map keys; Unicard implements them all and
    // Factory marks a component virtual when its property is declared by an IVirtualX.
    // Internal so that they do not clash with same-named interfaces of the program.

    internal interface IVirtualAnalogIns
    {
        ICalibrationSetValue<double> VirtualAnalogIn1 { get; }
    }

    /// <summary>
    /// Through inheritance, VirtualAnalogIn1 sits beside AnalogIn1 to AnalogIn6, and being declared
    /// on the virtual interface is what marks it virtual.
    /// </summary>
    internal interface IAnalogIns : IVirtualAnalogIns
    {
        ICalibrationSetValue<double> AnalogIn1 { get; }
        ICalibrationSetValue<double> AnalogIn2 { get; }
        ICalibrationSetValue<double> AnalogIn3 { get; }
        ICalibrationSetValue<double> AnalogIn4 { get; }
        ICalibrationSetValue<double> AnalogIn5 { get; }
        ICalibrationSetValue<double> AnalogIn6 { get; }
    }

    internal interface IVirtualAnalogOuts
    {
        IComponentSetValue<byte> VirtualAnalogOut1 { get; }
        IComponentSetValue<byte> VirtualAnalogOut2 { get; }
    }

    /// <summary>
    /// Analog outputs carry byte values, so a written level runs from 0 to 255.
    /// </summary>
    internal interface IAnalogOuts : IVirtualAnalogOuts
    {
        IComponentSetValue<byte> AnalogOut1 { get; }
        IComponentSetValue<byte> AnalogOut2 { get; }
        IComponentSetValue<byte> AnalogOut3 { get; }
        IComponentSetValue<byte> AnalogOut4 { get; }
        IComponentSetValue<byte> AnalogOut5 { get; }
        IComponentSetValue<byte> AnalogOut6 { get; }
    }

    internal interface IVirtualPressureSensors
    {
        ICalibrationSetValue<double> VirtualPressureSensors1 { get; }
    }

    internal interface IPressureSensors : IVirtualPressureSensors
    {
        ICalibrationSetValue<double> PressureSensors1 { get; }
        ICalibrationSetValue<double> PressureSensors2 { get; }
    }

    internal interface IVirtualSolenoids
    {
        bool VirtualSolenoid1 { get; set; }
        bool VirtualSolenoid2 { get; set; }
    }

    internal interface ISolenoids : IVirtualSolenoids
    {
        bool Solenoid1 { get; set; }
        bool Solenoid2 { get; set; }
        bool Solenoid3 { get; set; }
        bool Solenoid4 { get; set; }
    }

    internal interface IVirtualTemperatureZones
    {
        IComponentSetValue<double> VirtualTemperatureZone1 { get; }
        IComponentSetValue<double> VirtualTemperatureZone2 { get; }
    }

    internal interface ITemperatureZones : IVirtualTemperatureZones
    {
        IComponentSetValue<double> TemperatureZone1 { get; }
        IComponentSetValue<double> TemperatureZone2 { get; }
        IComponentSetValue<double> TemperatureZone3 { get; }
        IComponentSetValue<double> TemperatureZone4 { get; }
    }

    /// <summary>
    /// GC contacts, MPOS bits, LEDs and valves have no virtual counterpart, so none of their
    /// members is ever marked virtual.
    /// </summary>
    internal interface IGCIns
    {
        bool GCIn1 { get; set; }
        bool GCIn2 { get; set; }
    }

    internal interface IGCOuts
    {
        bool GCOut1 { get; set; }
        bool GCOut2 { get; set; }
    }

    internal interface IMPOSBits
    {
        bool MPOSBit1 { get; set; }
        bool MPOSBit2 { get; set; }
        bool MPOSBit3 { get; set; }
    }

    internal interface ILEDs
    {
        bool LED1 { get; set; }
        bool LED2 { get; set; }
    }

    internal interface IMultiPositionValves
    {
        /// <summary>
        /// One int holds the valve's position rather than one bool per position.
        /// </summary>
        int MultiPositionValve { get; set; }
    }

    internal interface ITwoPosValves
    {
        bool TwoPosA { get; set; }
        bool TwoPosB { get; set; }
    }

    /// <summary>
    /// Voltage sensors likewise inherit no virtual interface.
    /// </summary>
    internal interface IVoltageSensors
    {
        ICalibrationSetValue<double> VoltageSensor1 { get; }
        ICalibrationSetValue<double> VoltageSensor2 { get; }
        ICalibrationSetValue<double> VoltageSensor3 { get; }
    }
}

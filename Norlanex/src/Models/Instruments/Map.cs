/*
 * Binds named instrument signals to hardware map keys. Each getter passes a key and its own
 * property name to SetMapItemKey of MapBase and returns the typed result. Calibration and settings
 * paths come from the current directory paths.
 */
using Belrador.SL2.Enums;
using Belrador.SL2.Models.Base;
using Norlanex.Infrastructure.Interfaces;

namespace Norlanex.Models.Instruments;

internal sealed class Map : MapBase, IPressureSensors, IRegularPressureSensors, IMFCPressureSensors, ILEDs, IVoltageSensors, IAnalogOuts, IBinaryOuts, IBinaryIns
{
	public override string CalibrationPath => Infrastructure.Directories.Paths.Current.Calibration;

	#region Binary Outs

	public bool CH1ActiveOut => SetMapItemKey<bool>("Solenoid1", nameof(CH1ActiveOut));

	public byte CH1FlowOut => SetMapItemKey<byte>("AnalogOut1", nameof(CH1FlowOut));

	/// <summary>
	/// Key numbers do not follow channel numbers. Channel 1 pressure uses AnalogOut3, channel 1
	/// flow uses AnalogOut1, and channel 2 flow uses AnalogOut2.
	/// </summary>
	public byte CH1PressureOut => SetMapItemKey<byte>("AnalogOut3", nameof(CH1PressureOut));

	public ICalibration<double> CH1RotaryValve => SetMapItemKey<ICalibration<double>>("VoltageSensor1", nameof(CH1RotaryValve));

	public bool CH2ActiveOut => SetMapItemKey<bool>("Solenoid2", nameof(CH2ActiveOut));

	/// <summary>
	/// GCIn1 and GCIn2 are read as the channel 1 and channel 2 contact-closure states.
	/// </summary>
	public bool IsCH1ContactClosed => SetMapItemKey<bool>("GCIn1", nameof(IsCH1ContactClosed));

	public bool IsCH2ContactClosed => SetMapItemKey<bool>("GCIn2", nameof(IsCH2ContactClosed));

	public byte CH2FlowOut => SetMapItemKey<byte>("AnalogOut2", nameof(CH2FlowOut));

	public byte CH2PressureOut => SetMapItemKey<byte>("AnalogOut4", nameof(CH2PressureOut));

	/// <summary>
	/// Channel 2's rotary valve encoder is VoltageSensor3, while VoltageSensor2 carries the intake
	/// pump flow.
	/// </summary>
	public ICalibration<double> CH2RotaryValve => SetMapItemKey<ICalibration<double>>("VoltageSensor3", nameof(CH2RotaryValve));

	/// <summary>
	/// Solenoid4 is the power reset and Solenoid3 the intake pump, the reverse of the order in
	/// which they are declared here.
	/// </summary>
	public bool IsPowerResetOn => SetMapItemKey<bool>("Solenoid4", nameof(IsPowerResetOn));

	public bool IsIntakePumpOn => SetMapItemKey<bool>("Solenoid3", nameof(IsIntakePumpOn));

	public ICalibration<double> IntakePumpFlow => SetMapItemKey<ICalibration<double>>("VoltageSensor2", nameof(IntakePumpFlow));

	public byte IntakePumpFlowOut => SetMapItemKey<byte>("AnalogOut5", nameof(IntakePumpFlowOut));

	#endregion

	#region Leds

	public bool IsCH1SamplingLightOn => SetMapItemKey<bool>("LED1", nameof(IsCH1SamplingLightOn));

	public bool IsCH2SamplingLightOn => SetMapItemKey<bool>("LED2", nameof(IsCH2SamplingLightOn));

	#endregion

	#region Pressure

	/// <summary>
	/// Positions 1 and 2 read from PressureSensors1 and 2. Positions 3 to 8 read from AnalogIn1 to
	/// AnalogIn6, so each analog index is the position minus two.
	/// </summary>
	public ICalibration<double> Position1Pressure  => SetMapItemKey<ICalibration<double>>("PressureSensors1", nameof(Position1Pressure));

	public ICalibration<double> Position2Pressure  => SetMapItemKey<ICalibration<double>>("PressureSensors2", nameof(Position2Pressure));

	public ICalibration<double> Position3Pressure  => SetMapItemKey<ICalibration<double>>("AnalogIn1", nameof(Position3Pressure));

	public ICalibration<double> Position4Pressure  => SetMapItemKey<ICalibration<double>>("AnalogIn2", nameof(Position4Pressure));

	public ICalibration<double> Position5Pressure  => SetMapItemKey<ICalibration<double>>("AnalogIn3", nameof(Position5Pressure));

	public ICalibration<double> Position6Pressure  => SetMapItemKey<ICalibration<double>>("AnalogIn4", nameof(Position6Pressure));

	public ICalibration<double> Position7Pressure  => SetMapItemKey<ICalibration<double>>("AnalogIn5", nameof(Position7Pressure));

	public ICalibration<double> Position8Pressure  => SetMapItemKey<ICalibration<double>>("AnalogIn6", nameof(Position8Pressure));

	#endregion

	public override string SettingsPath => Infrastructure.Directories.Paths.Current.Configuration;
}

/*
 * A temperature zone built from a separately supplied thermocouple and an on/off heater.
 * UpdateValue copies the thermocouple reading into the zone through the base SetValue, which also
 * runs the zone's controller. GenerateOutput works out a heater power from BitBdn, adds the power
 * offset and caps it at HeaterMax, then turns that power into the next on/off PWM pulse for the
 * heater. Because the public SetValue is overridden, callers cannot write the reading directly.
 */
using Belrador.SL2.Controllers.TemperatureZones;
using Belrador.SL2.Enums;
using Belrador.SL2.Lib;
using Belrador.SL2.Models.Base;
using Prism.Events;

namespace Belrador.SL2.Models
{
	internal sealed class CompositeTemperatureZone : TemperatureZone
	{
		#region Fields

		private readonly IComponentSetValue<bool> _Heater;
		private readonly IComponentValue<double> _ThermoCouple;
		private readonly PWMLookUpTable _PWMLookUp = new PWMLookUpTable();

		#endregion Fields

		#region Constructors

		internal CompositeTemperatureZone(IEventAggregator eventAggregator, IComponentValue<double> thermoCouple, IComponentSetValue<bool> heater, byte boardNumber, string key, string name)
			: base(eventAggregator, boardNumber, key, name, false)
		{
			_ThermoCouple = thermoCouple;
			_Heater = heater;
		}

		#endregion Constructors

		#region Methods

		internal void UpdateValue()
		{
			base.SetValue(_ThermoCouple.Value);
		}

		/// <summary>
		/// Always returns false and stores nothing, so UpdateValue is the only way the reading
		/// changes.
		/// </summary>
		public override bool SetValue(double value)
		{
			return false;
		}

		internal void GenerateOutput()
		{
			bool newOutput = _PWMLookUp.GetNextPulse(GenerateHeaterControl());
			_Heater.SetValue(newOutput);
		}

		public override ICalibrationItem<int> Gain
		{
			get { return base.Gain; }
		}

		private byte GenerateHeaterControl()
		{
			BitBdnResult result = BitBdn.Generate(TemperatureZoneTypes.Heater, this);

			// When BitBdn asks for VT to be ignored, its raw power is used as is: the VT values
			// are not stored, no offset or HeaterMax cap is applied, and HeaterPower is left
			// unchanged.
			if (result.IgnoreVT)
			{
				return result.HeaterPower;
			}

			HeaterVT1 = result.VT1;
			HeaterVT2 = result.VT2;

			byte output = Common.Functions.Formats.Numerics.Bytes.LimitToByte(result.HeaterPower + HeaterPowerOffset);

			if (output > HeaterMax)
			{
				output = HeaterMax;
			}

			SetHeaterPower(output);
			return output;
		}

		#endregion Methods
	}
}

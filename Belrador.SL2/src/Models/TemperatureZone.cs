/*
 * Models one heated zone as a thermocouple reading plus a heater, both handed to a
 * TemperatureZoneController that also holds the safety state. SetValue stores a new temperature in
 * the thermocouple and then runs the controller, so every reading passes through control. Most
 * properties and events forward to the heater, the thermocouple or the controller. Through
 * explicit interface members, the zone also shows itself as a bool heater state. The IBitBdn
 * members pass the heater's VT values, the heater config constants, HeaterMax, the setpoint and
 * the actual reading to the BitBdn calculation.
 */
using Belrador.MVVM.Events;
using Belrador.MVVM.Models;
using Belrador.SL2.Controllers.TemperatureZones;
using Belrador.SL2.Enums;
using Belrador.SL2.Events;
using Belrador.SL2.Handlers;
using Belrador.SL2.Interfaces;
using Belrador.SL2.Lib;
using Belrador.SL2.Models.Base;
using Belrador.SL2.Models.Serializable;
using Belrador.SLX.Events;
using Prism.Events;
using System;
using System.ComponentModel;

namespace Belrador.SL2.Models
{
	internal class TemperatureZone : UnicardComponent<TemperatureZoneEvent, TemperatureZoneEventArgs, double>
		, ISafetyTripListener, ISafetyTripInfo, INotifySafetyTripped, ITemperatureZone<double>, IComponentValue<double>, ICalibrationItems, INotifyPropertyChanged, ITemperatureZone<bool>, IComponentValue<bool>, IComponentSetValue<bool>, IComponentSetValue<double>, ICalibration<double>
		, IUnicardComponent, IRefreshable, ITemperatureZoneConfig, ICanPublishEvents, IBitBdn
	{
		#region Fields

		private readonly TemperatureZoneController _Controller;
		private readonly Heater _Heater;
		private readonly PWMLookUpTable _PWMLookUp = new PWMLookUpTable();
		private readonly ThermoCouple _ThermoCouple;
		private readonly INotifySafetyTripped _SafetyTrip;
		private readonly ISafetyTripInfo _Safety;
		private bool _Disposed;

		#endregion Fields

		#region Constructors

		public TemperatureZone(IEventAggregator eventAggregator, byte boardNumber, string key, string name, bool virtualComponent = false)
			: base(eventAggregator, boardNumber, key, name)
		{
			SetIsVirtualComponent(virtualComponent);
			_ThermoCouple = new ThermoCouple(eventAggregator, boardNumber, key, name);
			_Heater = new Heater(eventAggregator, boardNumber, key, name);
			// The controller receives these same heater and thermocouple instances, so it reads
			// and drives the state this zone exposes.
			_Controller = new TemperatureZoneController(eventAggregator, BoardNumber, Name, _Heater, _ThermoCouple);
			// The controller doubles as this zone's safety source: IsSafetyTripped, SafetyMessage
			// and SafetyTripped all go through these two references.
			_Safety = _Controller;
			_SafetyTrip = _Controller;
		}

		#endregion Constructors

		#region Events

		/// <summary>
		/// Handlers are attached to the heater itself; this zone stores none of them.
		/// </summary>
		internal event HeaterMaxChangedEventHandler HeaterMaxChanged
		{
			add { _Heater.HeaterMaxChanged += value; }
			remove { _Heater.HeaterMaxChanged -= value; }
		}

		internal event ThermoCoupleChangedEventHandler ThermoCoupleChanged
		{
			add { _ThermoCouple.ThermoCoupleChanged += value; }
			remove { _ThermoCouple.ThermoCoupleChanged -= value; }
		}

		internal event HeaterSetpointChangedEventHandler SetpointChanged
		{
			add { _Heater.SetpointChanged += value; }
			remove { _Heater.SetpointChanged -= value; }
		}
		event EventHandler<SafetyEventArgs> INotifySafetyTripped.SafetyTripped
		{
			add { _SafetyTrip.SafetyTripped += value; }
			remove { _SafetyTrip.SafetyTripped -= value; }
		}

		#endregion Events

		#region Properties

		/// <summary>
		/// True only when both the thermocouple and the heater can publish; the zone's own base
		/// flag is not read.
		/// </summary>
		public override bool CanPublishEvents
		{
			get { return _ThermoCouple.CanPublishEvents && _Heater.CanPublishEvents; }
		}

		public ITemperatureZoneController<double> Controller
		{
			get { return _Controller; }
		}

		public bool IsSafetyEnabled
		{
			get { return _Controller.IsSafetyEnabled; }
		}

		public byte HeaterMax
		{
			get { return _Heater.HeaterMax.Value; }
		}

		public byte HeaterPower
		{
			get { return _Heater.HeaterPower.Value; }
		}

		public int HeaterPowerOffset
		{
			get { return _Heater.HeaterPowerOffset; }
		}

		public bool IsSafetyTripped
		{
			get { return _Safety.IsSafetyTripped; }
		}

		public string SafetyMessage
		{
			get { return _Safety.SafetyMessage; }
		}

		public bool IsSetpointAliasEnabled
		{
			get { return _Controller.IsSetpointAliasEnabled; }
		}

		public double Setpoint
		{
			get
			{
				return _Heater.Value;
			}
		}

		/// <summary>
		/// The bool views of Setpoint and Value both return the heater's bool state.
		/// </summary>
		bool ITemperatureZoneReadOnly<bool>.Setpoint
		{
			get { return ((IComponentValue<bool>)_Heater).Value; }
		}

		public double SetpointAlias
		{
			get { return _Controller.SetpointAlias; }
		}

		/// <summary>
		/// Shows the reading and the target with no decimals. For example, a reading of 205.6 with
		/// setpoint 210 gives "206 (210)". When aliasing is enabled, the controller's SetpointAlias
		/// replaces the setpoint.
		/// </summary>
		public string Status
		{
			get
			{
				double alias = Setpoint;
				if (IsSetpointAliasEnabled)
				{
					alias = SetpointAlias;
				}
				return $"{Value.ToString("N0")} ({alias.ToString("N0")})";
			}
		}

		public TemperatureZoneTypes TemperatureZoneType { get; private set; }

		bool IComponentValue<bool>.Value
		{
			get { return ((IComponentValue<bool>)_Heater).Value; }
		}

		/// <summary>
		/// The reading comes from the thermocouple, not from a value held by the base component.
		/// </summary>
		public override double Value
		{
			get
			{
				return _ThermoCouple.Value;
			}
		}

		internal IHeaterConfig HeaterConfig
		{
			get { return _Heater.HeaterConfig; }
		}
		internal double HeaterVT1
		{
			get { return _Heater.HeaterVT1; }
			set { _Heater.HeaterVT1 = value; }
		}

		internal double HeaterVT2
		{
			get { return _Heater.HeaterVT2; }
			set { _Heater.HeaterVT2 = value; }
		}

		#endregion Properties

		#region Methods

		public override void Refresh()
		{
			base.Refresh();
			_Controller.Refresh();
		}

		public override void SetCanPublishEvents(bool value)
		{
			// Publishing is switched on the children too, because CanPublishEvents is read from
			// them.
			base.SetCanPublishEvents(value);
			_ThermoCouple.SetCanPublishEvents(value);
			_Heater.SetCanPublishEvents(value);
		}

		public void SetHeaterConfig(HeaterConfig value)
		{
			_Heater.SetHeaterConfig(value);
		}

		public void SetSafetyConfig(SafetyConfig value)
		{
			_Controller.SetSafetyConfig(value);
		}

		public void SetTemperatureZoneType(TemperatureZoneTypes value)
		{
			TemperatureZoneType = value;
		}

		public override bool SetValue(double value)
		{
			// The controller runs on every write, even when the thermocouple value did not change.
			// Only an actual change raises PropertyChanged for Value.
			bool result = _ThermoCouple.SetValue(value);
			_Controller.Control();

			if (result)
			{
				RaisePropertyChanged("Value");
			}

			return result;
		}

		internal CalibrationItem GetCalibrationItem()
		{
			// Takes a snapshot of the thermocouple's current gain and zero as a CalibrationItem.
			return new CalibrationItem() { Key = Key, BoardNumber = BoardNumber, Gain = Gain.Value, Zero = Zero.Value };
		}

		internal bool SetHeaterPower(byte value)
		{
			return _Heater.HeaterPower.SetValue(value);
		}

		internal void SetHeaterPowerOffset(byte value)
		{
			_Heater.SetHeaterPowerOffset(value);
		}

		public override IComponentSetValue<string> DisplayName
		{
			get
			{
				return _ThermoCouple.DisplayName;
			}
		}

		/// <summary>
		/// Virtual so that a derived zone can supply its own calibration; CompositeTemperatureZone
		/// overrides Gain.
		/// </summary>
		public virtual ICalibrationItem<int> Gain
		{
			get { return _ThermoCouple.Gain; }
		}

		public virtual ICalibrationItem<int> Zero
		{
			get { return _ThermoCouple.Zero; }
		}

		double IBitBdn.VT1 => HeaterVT1;

		double IBitBdn.VT2 => HeaterVT2;

		double IBitBdn.C1 => HeaterConfig.C1;

		double IBitBdn.C2 => HeaterConfig.C2;

		double IBitBdn.C3 => HeaterConfig.C3;

		byte IBitBdn.HeaterMax => HeaterMax;

		double IBitBdn.Actual => Value;

		double IBitBdn.Setpoint => Setpoint;

		ITemperatureZoneController<bool> ITemperatureZone<bool>.Controller => _Controller;

		/// <summary>
		/// Through the bool interface the heater state is read-only, and any write throws.
		/// </summary>
		bool IComponentSetValue<bool>.SetValue(bool value)
		{
			throw new NotSupportedException();
		}

		#endregion Methods

		/// <summary>
		/// The thermocouple and heater are disposed only once, but base.Dispose runs on every call.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!_Disposed)
			{
				if (disposing)
				{
					_ThermoCouple?.Dispose();
					_Heater?.Dispose();
				}
				_Disposed = true;
			}
			base.Dispose(disposing);
		}
	}
}

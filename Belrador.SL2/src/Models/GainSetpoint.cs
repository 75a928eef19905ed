/*
 * Holds a live calibration gain and a separate pending setpoint. Assigning Setpoint changes the
 * pending value and, only when it really changes, raises PropertyChanged and publishes
 * GainSetpointChangedEvent. ApplySetpoint copies the pending value into the live gain, and
 * LoadSetpoint copies the live gain back into the pending value.
 */
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;

namespace Belrador.SL2.Models
{
	internal class GainSetpoint : ComponentValue<GainSetpointChangedEvent, GainSetpointChangedEventArgs, int>, IComponentSetValue<int>, ICalibrationItem<int>
	{
		#region Fields

		private readonly Setpoint _Setpoint;

		#endregion Fields

		#region Constructors

		public GainSetpoint(IEventAggregator eventAggregator, byte boardNumber, string key, string name) : base(eventAggregator, boardNumber, key, name)
		{
			// The live value starts at 1200, and event publishing is switched on only after this
			// value and the setpoint are in place.
			SetValue(1200);
			_Setpoint = new Setpoint(eventAggregator, boardNumber, key, name);
			SetCanPublishEvents(true);
		}

		#endregion Constructors

		#region Properties

		public int Setpoint
		{
			get
			{
				return _Setpoint.Value;
			}
			set
			{
				if (_Setpoint.SetValue(value))
				{
					RaisePropertyChanged("Setpoint");
					RaiseEvent(new GainSetpointChangedEventArgs(value, BoardNumber, Name, Key));
				}
			}
		}

		#endregion Properties

		#region Methods

		public void ApplySetpoint()
		{
			SetValue(_Setpoint.Value);
		}

		public void LoadSetpoint()
		{
			Setpoint = Value;
		}

		#endregion Methods
	}
}

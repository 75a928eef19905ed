/*
 * Integer calibration zero that starts at 180 and keeps a separate pending setpoint, so the
 * setpoint can be edited without touching the live value. ApplySetpoint copies the setpoint into
 * Value, and LoadSetpoint copies Value back into the setpoint.
 */
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
	[DebuggerStepThrough]
	internal class Zero : ComponentValue<ZeroEvent, ZeroEventArgs, int>, ICalibrationItem<int>
    {
        private readonly Setpoint _Setpoint;

		#region Constructors

		public Zero(IEventAggregator eventAggregator, byte boardNumber, string key, string name) : base(eventAggregator, boardNumber, key, name)
		{
			// Set before publishing is enabled, so the starting value of 180 is stored without
			// being published.
			SetValue(180);
			_Setpoint = new Setpoint(eventAggregator, boardNumber, key, name);
			SetCanPublishEvents(true);
		}

		#endregion

        #region Properties

        public int Setpoint
        {
            get
            {
                return _Setpoint.Value;
            }
            set
            {
                // Change notification is raised only when the setpoint actually changed.
                if (_Setpoint.SetValue(value))
                {
                    RaisePropertyChanged();
                }
            }
        }

        #endregion

        #region Methods

        public void ApplySetpoint() => SetValue(_Setpoint.Value);
        public void LoadSetpoint() => Setpoint = Value;

        #endregion
    }
}

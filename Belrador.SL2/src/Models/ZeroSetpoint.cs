/*
 * Integer calibration component with two values: its own Value, seeded to 180, and a pending
 * Setpoint held in an inner Setpoint component. LoadSetpoint copies Value into the pending
 * setpoint, edits change only the pending one, and ApplySetpoint copies it back into Value.
 */
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
    [DebuggerStepThrough]
    internal class ZeroSetpoint
        : ComponentValue<ZeroSetpointChangedEvent, ZeroSetpointChangedEventArgs, int>, IComponentSetValue<int>, ICalibrationItem<int>
    {
        private readonly Setpoint _Setpoint;

        public ZeroSetpoint(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
            SetValue(180);

            // Created after SetValue(180), so the pending setpoint only picks up that value once
            // LoadSetpoint is called.
            _Setpoint = new Setpoint(eventAggregator, boardNumber, key, name);

            SetCanPublishEvents(true);
        }

        public int Setpoint
        {
            get
            {
                return _Setpoint.Value;
            }
            set
            {
                var setValueResult = _Setpoint.SetValue(value);
                // PropertyChanged for Setpoint is raised only when the inner SetValue returns
                // true.
                if(setValueResult)
                {
                    RaisePropertyChanged(nameof(Setpoint));
                }
            }
        }

        public void ApplySetpoint()
        {
            SetValue(_Setpoint.Value);
        }

        public void LoadSetpoint()
        {
            Setpoint = Value;
        }
    }
}

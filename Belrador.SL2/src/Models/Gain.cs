/*
 * Holds an int gain value that starts at 1200. Beside it is a separate Setpoint component that
 * stages a pending gain. ApplySetpoint copies the staged value into the gain, and LoadSetpoint
 * copies the current gain back into the stage.
 */
using System.Runtime;
using Prism.Events;
using Belrador.SLX.Events;

namespace Belrador.SL2.Models
{
    using Base;
    using Belrador.SL2.Interfaces;

    internal class Gain : ComponentValue<GainEvent, GainEventArgs, int>, ICalibrationItem<int>
    {
        private readonly Setpoint _Setpoint;

        public Gain(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
            // The default gain is stored before SetCanPublishEvents(true) is called at the end of
            // the constructor.
            SetValue(1200);

            _Setpoint = new Setpoint(eventAggregator, boardNumber, key, name);
            SetCanPublishEvents(true);
        }

        public int Setpoint
        {
            get { return _Setpoint.Value; }
            set
            {
                // PropertyChanged for Setpoint is raised only when the inner component reports
                // that its value actually changed.
                var valueChanged = _Setpoint.SetValue(value);
                if (valueChanged)
                    RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Sets the value from the Gain.Setpoint property
        /// </summary>
        public void ApplySetpoint()
        {
            SetValue(_Setpoint.Value);
        }

        /// <summary>
        /// This loads the Gain.Setpoint with the current gain
        /// </summary>
        public void LoadSetpoint()
        {
            // This goes through the Setpoint setter, so a change notification fires only if the
            // gain differs from the staged value.
            Setpoint = Value;
        }
    }
}

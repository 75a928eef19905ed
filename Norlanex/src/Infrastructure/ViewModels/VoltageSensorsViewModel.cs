/*
 * Gives calibrated voltage readings for the two rotary valves and the intake pump flow, each
 * looked up by component name through the base class.
 */
using Belrador.SL2.Models.Base;
using Belrador.SL2.ViewModels.Base;
using Belrador.SLX.Events;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Interfaces;
using Prism.Events;

namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class VoltageSensorsViewModel : CalibrationItemViewModelBase<VoltageSensorEvent, VoltageSensorEventArgs, double>, IVoltageSensors
    {
        #region Constructors
        public VoltageSensorsViewModel()
        {
            if (IsDesignTime) { }
        }

        internal VoltageSensorsViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator, typeof(IVoltageSensors))
        {
            if (IsDesignTime) { }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The component name must match the property name for the lookup to succeed.
        /// </summary>
        public ICalibration<double> CH1RotaryValve => GetComponent("CH1RotaryValve");
        public ICalibration<double> CH2RotaryValve => GetComponent("CH2RotaryValve");
        public ICalibration<double> IntakePumpFlow => GetComponent("IntakePumpFlow");
        #endregion
        #region Methods - Internal
        /// <summary>
        /// Channel.Two reads the CH2 valve, and every other channel value reads CH1.
        /// </summary>
        internal double GetRotaryValveVoltage(Channel channel) =>

            channel == Channel.Two ? CH2RotaryValve.Value
            : CH1RotaryValve.Value;


        /// <summary>
        /// Returns the sensor object rather than its value, so callers can subscribe to its
        /// PropertyChanged. The same Two-or-else-CH1 mapping applies.
        /// </summary>
        internal ICalibration<double> GetRotaryValveVoltageSensor(Channel channel) =>

            channel == Channel.Two ? CH2RotaryValve
            : CH1RotaryValve;
        #endregion
    }
}

/*
 * Gives calibrated pressure readings for channel positions one and two, each looked up by
 * component name from the base class, which works with PressureSensorEvent data.
 */
using Belrador.SL2.Models.Base;
using Belrador.SL2.ViewModels.Base;
using Belrador.SLX.Events;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Interfaces;
using Prism.Events;
using System;

namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class RegularPressureSensorsViewModel : CalibrationItemViewModelBase<PressureSensorEvent, PressureSensorEventArgs, double>, IRegularPressureSensors
    {
        #region Constructors
        public RegularPressureSensorsViewModel()
        {
            if (IsDesignTime) { }
        }

        internal RegularPressureSensorsViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator, typeof(IRegularPressureSensors))
        {
            if (IsDesignTime) { }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The component name must match the property name for the lookup to find the sensor.
        /// </summary>
        public ICalibration<double> Position1Pressure => GetComponent("Position1Pressure");

        public ICalibration<double> Position2Pressure => GetComponent("Position2Pressure");

        #endregion

        #region Methods - Public

        /// <summary>
        /// One and Two return the matching sensor value. Every other position, including three to
        /// eight, throws NotSupportedException.
        /// </summary>
        internal double GetPositionPressureReading(ChannelPosition position) => position == ChannelPosition.One ? Position1Pressure.Value
            : position == ChannelPosition.Two ? Position2Pressure.Value
            : throw new NotSupportedException($"{nameof(GetPositionPressureReading)}: Position must be 1 or 2");

        #endregion Methods - Public
    }
}

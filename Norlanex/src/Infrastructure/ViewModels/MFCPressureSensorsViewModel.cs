/*
 * Gives calibrated pressure readings for channel positions three to eight. Each property looks up
 * the base class component whose name matches the property. PressureSensorsViewModel sends these
 * positions here, and positions one and two to RegularPressureSensorsViewModel.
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
    public sealed class MFCPressureSensorsViewModel : CalibrationItemViewModelBase<AnalogInEvent, AnalogInEventArgs, double>, IMFCPressureSensors
    {
        #region Constructors
        public MFCPressureSensorsViewModel()
        {
            if (IsDesignTime) { }
        }

        internal MFCPressureSensorsViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator, typeof(IMFCPressureSensors))
        {
            if (IsDesignTime) { }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The string passed to GetComponent must match the component name, which here is the
        /// property name itself.
        /// </summary>
        public ICalibration<double> Position3Pressure => GetComponent("Position3Pressure");
        public ICalibration<double> Position4Pressure => GetComponent("Position4Pressure");
        public ICalibration<double> Position5Pressure => GetComponent("Position5Pressure");
        public ICalibration<double> Position6Pressure => GetComponent("Position6Pressure");
        public ICalibration<double> Position7Pressure => GetComponent("Position7Pressure");
        public ICalibration<double> Position8Pressure => GetComponent("Position8Pressure");

        #endregion

        #region Methods - Public

        /// <summary>
        /// Maps a position to its sensor and returns the current calibrated value. For example,
        /// ChannelPosition.Five gives Position5Pressure.Value.
        /// </summary>
        internal double GetPositionPressureReading(ChannelPosition position)

            => position == ChannelPosition.Three ? Position3Pressure.Value
            : position == ChannelPosition.Four ? Position4Pressure.Value
            : position == ChannelPosition.Five ? Position5Pressure.Value
            : position == ChannelPosition.Six ? Position6Pressure.Value
            : position == ChannelPosition.Seven ? Position7Pressure.Value
            : position == ChannelPosition.Eight ? Position8Pressure.Value
            : throw new NotSupportedException($"{nameof(GetPositionPressureReading)}: Position must be between 3 to 8");
        #endregion
    }
}

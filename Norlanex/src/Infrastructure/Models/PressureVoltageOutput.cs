/*
 * Turns channel pressure readings into 8-bit analog output setpoints on a fixed 0 to 15 psi scale.
 * Pressure change events reach OnChangeCallBack, which acts only on the Pressure property for
 * filters 1 and 2. SetManualPressureVoltage takes values directly. Both scale through
 * SetPressureOutputVoltage and write to the channel's pressure output. Diagnostic mode blocks only
 * the event path, and both outputs start at zero.
 */
using System;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Enums;
using Norlanex.Models.Instruments;

namespace Norlanex.Infrastructure.Models
{
    /// <summary>
    /// pressure range is 0 - 15 psi, so convert PSI to a voltage 
    /// </summary>
    internal sealed class PressureVoltageOutput : SubViewModelBase<ChannelPressureChangedEvent, ChannelPressureChangedEventArgs>
    {
        #region Constructors

        internal PressureVoltageOutput(IEventAggregator eventAggregator, Instrument1900 instrument) : base(eventAggregator, true)
        {
            _AnalogOuts = instrument.AnalogOuts;
            AnalogOuts = new AnalogOutsViewModel(eventAggregator);

            ResetVoltageOutput(Channel.One);
            ResetVoltageOutput(Channel.Two);
        }

        #endregion

        #region Methods - Private

        /// <summary>
        /// Pressures above 15 psi give 1, and the scale is the same for both channels.
        /// </summary>
        double GetPressureRangePercent(double pressure, Channel channel)
        {
            if (pressure > MAX_PRESSURE)
                return 1;

            return pressure / MAX_PRESSURE;
        }

        void SetPressureOutputVoltage(double pressure, Channel channel)
        {
            // Example: 7.5 psi gives 0.5 * 255 = 127.5, which Convert.ToByte rounds to the even
            // value 128. A negative pressure gives a negative value, which the lower clamp sets to
            // 0.
            var range = GetPressureRangePercent(pressure, channel) * 255;

            if (range > 255)
                range = 255;

            if (range < 0)
                range = 0;

            byte setpoint = Convert.ToByte(range);

            _AnalogOuts.GetPressureOut(channel).SetValue(setpoint);
        }

        #endregion

        #region Methods - Protected

        protected override void OnChangeCallBack(ChannelPressureChangedEventArgs e)
        {
            // Other properties carried by the same event are ignored, so only pressure changes
            // move the output.
            if (e.PropertyName != "Pressure")
                return;

            if (_IsDiagnosticMode)
                return;

            Channel channel = Channel.None;

            if (e.Filter == 1)
                channel = Channel.One;
            else if (e.Filter == 2)
                channel = Channel.Two;
            else
                return;

            SetPressureOutputVoltage(e.Value, channel);
        }

        #endregion

        #region Methods - Public

        internal void SetManualPressureVoltage(double pressure, Channel channel)
        {
            SetPressureOutputVoltage(pressure, channel);
        }

        /// <summary>
        /// Writes zero directly, without going through the scale.
        /// </summary>
        internal void ResetVoltageOutput(Channel channel)
        {
            _AnalogOuts.GetPressureOut(channel).SetValue(0);
        }

        internal void EnableDiagnosticMode()
        {
            _IsDiagnosticMode = true;
        }

        internal void DisableDiagnosticMode()
        {
            _IsDiagnosticMode = false;
        }

        #endregion

        #region Fields

        /// <summary>
        /// PSI
        /// </summary>
        private const double MAX_PRESSURE = 15;

        private readonly AnalogOuts _AnalogOuts;

        private bool _IsDiagnosticMode = false;

        #endregion

        #region Fields - Properties

        public AnalogOutsViewModel AnalogOuts { get; private set; }

        #endregion
    }
}

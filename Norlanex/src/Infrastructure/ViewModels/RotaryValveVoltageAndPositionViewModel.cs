/*
 * Combines the rotary valve position and the valve voltage for one channel and relays changes in
 * each as its own PropertyChanged notifications, so a view can bind to both.
 */
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Prism.Events;
using System.ComponentModel;

namespace Norlanex.Infrastructure.ViewModels
{
    public class RotaryValveVoltageAndPositionViewModel : BelradorViewModelBase
    {
        #region Fields
        private readonly Channel _Channel;
        private readonly string _Filter;
        private readonly RotaryValvePositionViewModel _RotaryValvePosition;
        private readonly VoltageSensorsViewModel _VoltageSensors;
        #endregion

        #region Constructors
        internal RotaryValveVoltageAndPositionViewModel(IEventAggregator eventAggregator, Channel channel)
        {
            _Channel = channel;
            // The channel display name is the filter, so only position events tagged with that
            // name update Position.
            _Filter = channel.GetDisplayName();

            _RotaryValvePosition = new RotaryValvePositionViewModel(eventAggregator, _Filter);
            _VoltageSensors = new VoltageSensorsViewModel(eventAggregator);
            _RotaryValvePosition.PropertyChanged += _RotaryValvePosition_PropertyChanged;
            // Subscribes to the calibration item for this channel's valve only, so voltage changes
            // on the other channel raise nothing here.
            _VoltageSensors.GetRotaryValveVoltageSensor(_Channel).PropertyChanged += _VoltageSensors_PropertyChanged;
        }
        #endregion

        #region Public Properties
        public string Position => _RotaryValvePosition.Position;

        /// <summary>
        /// The voltage is formatted with two decimals using the current culture. For example, 4.5
        /// becomes "4.50".
        /// </summary>
        public string Voltage => _VoltageSensors.GetRotaryValveVoltage(_Channel).ToString("N2");
        #endregion Public Properties

        #region Methods - Private
        /// <summary>
        /// Any property change on the position view model raises Position, whatever the property
        /// name.
        /// </summary>
        private void _RotaryValvePosition_PropertyChanged(object sender, PropertyChangedEventArgs e)

            => RaisePropertyChanged(nameof(Position));

        private void _VoltageSensors_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the sensor's Value property raise Voltage.
            if (e.PropertyName == "Value") { RaisePropertyChanged(nameof(Voltage)); }
        }
        #endregion Methods - Private
    }
}

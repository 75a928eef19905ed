/*
 * Copies live pressure readings into one channel's sequence rows, at most once every two seconds.
 * Each Update reads the channel's position count from the configuration. A one-position channel
 * updates position One from the channel pressure. An eight-position channel One updates all eight
 * rows from per-position sensor readings. Other eight-position channels and all sixteen-position
 * channels update only the row at the rotary valve's current position. Every path ends in
 * UpdateSequenceItemPressure.
 */
using Belrador.Common.Utils;
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.ViewModels;
using Norlanex.Modules.Sequence.ViewModels;
using Prism.Events;
using System;

namespace Norlanex.Modules.Sequence.Models
{
    internal sealed class SequencePressureUpdateHelper : EventAggregatorBindableBase
    {
        private const double UPDATE_INTERVAL_SECS = 2.0;
        private readonly Channel _Channel;
        private readonly ChannelPressureViewModel _ChannelPressureViewModel;
        private readonly ConfigurationSub _Configuration;
        private readonly PressureSensorsViewModel _PressureSensorsViewModel;
        private readonly RotaryValvePositionViewModel _RotaryValvePosition;
        private readonly SequenceViewModel _SequenceViewModel;     
        private readonly BelradorStopwatch _PressureUpdateTimer = new BelradorStopwatch();

        internal SequencePressureUpdateHelper(IEventAggregator eventAggregator, SequenceViewModel sequenceViewModel, Channel channel, IConfiguration configuration)
            : base(eventAggregator)
        {
            _SequenceViewModel = sequenceViewModel;
            _Channel = channel;
            _ChannelPressureViewModel = new ChannelPressureViewModel(eventAggregator, channel.ToByte());
            _PressureSensorsViewModel = new PressureSensorsViewModel(eventAggregator);
            _RotaryValvePosition = new RotaryValvePositionViewModel(eventAggregator, channel.GetDisplayName());
            _Configuration = new ConfigurationSub(eventAggregator, configuration);
            _PressureUpdateTimer.Start();
        }      

        internal void Update()
        {
            // Calls made within two seconds of the last update, or of construction, return without
            // doing anything.
            if (_PressureUpdateTimer.Elapsed.TotalSeconds < UPDATE_INTERVAL_SECS) return;

            var channelConfiguration = _Configuration.GetChannelConfiguration(_Channel);

            switch (channelConfiguration.NumberOfPositions)
            {
                case NumberOfPositions.One:
                    UpdateSinglePositionReading();
                    break;
                case NumberOfPositions.Eight:

                    if (_Channel == Channel.One)
                    {
                        UpdateAllEightPositionPressures();
                        break;
                    }

                    UpdatePositionPressureReading();
                    break;
                case NumberOfPositions.Sixteen:
                    UpdatePositionPressureReading();
                    break;
            }

            // The timer restarts after any position count, including one that matches no case, so
            // the next reading waits another two seconds.
            _PressureUpdateTimer.Restart();
        }

        private void UpdateAllEightPositionPressures()
        {
            // Relies on Enum.GetValues returning values in ascending order, so the break after
            // Eight skips every higher position.
            foreach (ChannelPosition position in Enum.GetValues(typeof(ChannelPosition)))
            {
                // Don't process position zero.
                if (position == ChannelPosition.None)
                    continue;

                // Don't process any position greater than 8, it's a 16 position channel (reading not for this update).
                if (position > ChannelPosition.Eight)
                    break;

                var sequenceItem = _SequenceViewModel.GetSequenceItem(_Channel, position);
                var sensorReading = _PressureSensorsViewModel.GetPositionPressureReading(position);
                UpdateSequenceItemPressure(sequenceItem, sensorReading);
            }
        }

        private void UpdatePositionPressureReading()
        {
            // The valve reading is snapped to the nearest ChannelPosition to pick the single row
            // that receives the channel pressure.
            var position = _RotaryValvePosition.Position.ConvertToNearestChannelPosition();
            var sequenceItem = _SequenceViewModel.GetSequenceItem(_Channel, position);
            UpdateSequenceItemPressure(sequenceItem, _ChannelPressureViewModel.Pressure);
        }

        private void UpdateSequenceItemPressure(SequenceItem sequenceItem, double pressure)
        {
            if (sequenceItem == null) return;

            // Rounds to two decimals, so 14.6789 becomes 14.68; Math.Round uses banker's rounding
            // at exact midpoints.
            var roundedPressure = Math.Round(pressure, 2);

            // No write happens when the rounded value is unchanged, so a reading that moves only
            // from 14.681 to 14.684 leaves the row untouched.
            if (sequenceItem.Pressure == roundedPressure) return;
            sequenceItem.Pressure = roundedPressure;
            
        }

        private void UpdateSinglePositionReading()
        {
            var sequenceItem = _SequenceViewModel.GetSequenceItem(_Channel, ChannelPosition.One);
            UpdateSequenceItemPressure(sequenceItem, _ChannelPressureViewModel.Pressure);
        }
    }
}

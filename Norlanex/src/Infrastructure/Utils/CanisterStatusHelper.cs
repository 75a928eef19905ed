/*
 * Answers canister status requests from the data logger for one channel. At construction it builds
 * per-channel view models for pressure, rotary valve position, flow rate and data logger requests,
 * all filtered by the channel id. When the data logger helper raises PropertyChanged while a
 * status is requested, it picks a sequence item and sends its status. With no item, it sends a
 * not-sampling status built from the live pressure and valve readings.
 */
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.ViewModels.Channel;
using Norlanex.Modules.Sequence.Models;
using Norlanex.Modules.Sequence.ViewModels;
using Prism.Events;
using System.ComponentModel;
using ZenoLogger.Models;
using ZenoLogger.Utils;
namespace Norlanex.Infrastructure.Utils
{
    internal sealed class CanisterStatusHelper : EventAggregatorBindableBase
    {
        #region Fields

        private readonly Enums.Channel _Channel;
        private readonly ChannelConfigurationSub _ChannelConfiguration;
        /// <summary>
        /// The numeric id is passed as a byte to the pressure and flow-rate view models, and as its
        /// string form to the valve and data logger view models.
        /// </summary>
        private readonly byte _ChannelId;
        private ViewModels.ChannelPressureViewModel _ChannelPressure;
        private DataLoggerCanisterStatusHelper _DataLoggerCanisterStatusHelper;
        private BelradorFP.Modules.FlowRate.ViewModels.FlowRateViewModel _FlowRateViewModel;
        private ViewModels.RotaryValvePositionViewModel _RotaryValve;
        private readonly SequenceViewModel _SequenceViewModel;
        #endregion Fields

        #region Constructors

        internal CanisterStatusHelper(IEventAggregator eventAggregator, IChannelConfiguration chConfiguration, SequenceViewModel sequenceViewModel)
            : base(eventAggregator)
        {
            _Channel = chConfiguration.Channel;
            _ChannelId = _Channel.ToByte();

            _SequenceViewModel = sequenceViewModel;
            _ChannelConfiguration = new ChannelConfigurationSub(eventAggregator, chConfiguration.Channel, chConfiguration);

            // Initialize must run after _ChannelId is set, because every filter it creates is
            // derived from it.
            Initialize();
        }
        #endregion Constructors

        #region Methods - Private

        private void _DataLoggerCanisterStatusHelper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change is checked, whatever its name; only the request flag decides
            // whether a status is sent.
            if (_DataLoggerCanisterStatusHelper.IsCanisterStatusRequested) { SendCanisterStatus(); }
        }

        /// <summary>
        /// Timing, position and pressure come from the chosen sequence item, while the flow rate is
        /// the live reading of this channel at send time.
        /// </summary>
        private CanisterStatusParameters BuildCanisterStatusParameters(SequenceItem sample) => new CanisterStatusParameters
        {
            DurationMinutes = sample.DurationMinutes,
            EndTime = sample.EndTime,
            FlowRate = _FlowRateViewModel.FlowRate.ToString(),
            Position = sample.PositionAsString,
            Pressure = sample.Pressure,
            StartTime = sample.StartTime,
            UsesRotaryValve = _ChannelConfiguration.UsesRotaryValve()
        };

        private void Initialize()
        {
            _ChannelPressure = new ViewModels.ChannelPressureViewModel(EventAggregator, _ChannelId);
            _RotaryValve = new ViewModels.RotaryValvePositionViewModel(EventAggregator, _ChannelId.ToString());
            _FlowRateViewModel = new BelradorFP.Modules.FlowRate.ViewModels.FlowRateViewModel(EventAggregator, _ChannelId);
            _DataLoggerCanisterStatusHelper = new DataLoggerCanisterStatusHelper(EventAggregator, _ChannelId.ToString());

            // The handler is attached last, so a request can only arrive after the pressure, valve
            // and flow-rate view models exist.
            _DataLoggerCanisterStatusHelper.PropertyChanged += _DataLoggerCanisterStatusHelper_PropertyChanged;
        }

        private void SendCanisterStatus()
        {
            if (!_DataLoggerCanisterStatusHelper.IsCanisterStatusRequested) { return; }

            // The item is chosen in order of preference: a running item first, then the first item
            // that can run, taking continuous sampling into account, then the last completed item.
            var sample = _SequenceViewModel.GetFirstItemRunning(_Channel);

            if (sample == null)
            {
                sample = _SequenceViewModel.GetFirstItemThatCanRun(_Channel, _ChannelConfiguration.EnableContinuousSampling);
            }
            if (sample == null)
            {
                sample = _SequenceViewModel.GetLastCompletedItem(_Channel);
            }

            if (sample == null)
            {
                // With no sequence item at all, the status is built from live channel readings
                // instead.
                _DataLoggerCanisterStatusHelper.SendNotSamplingCanisterStatus(
                    _ChannelPressure.Pressure, _ChannelConfiguration.UsesRotaryValve(), _RotaryValve.Position);
                return;
            }

            _DataLoggerCanisterStatusHelper.SendCanisterStatus(BuildCanisterStatusParameters(sample));
        }
        #endregion
    }
}

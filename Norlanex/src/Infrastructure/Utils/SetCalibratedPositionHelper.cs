/*
 * Turns the channel's calibrated flow rate into a motor step position by projecting it from the
 * flow rate benchmarks, then stores that position as calibrated on the flow controller. It runs
 * when RunSetCalibratedPosition is called outside grab-sample mode. It also runs whenever the
 * channel configuration reports a change to CalibratedFlowRateCCMin, and that path does not check
 * grab-sample mode. Each run posts a status message and publishes CalibratedPositionSuccessEvent
 * with true or false.
 */
using Belrador.Common.Modules.ApplicationStatus.Events.Base;
using Belrador.Common.Modules.ApplicationStatus.Publishers;
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Utils.PositionAdjustment;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.ViewModels.Channel;
using Norlanex.Modules.FlowRateBenchmarks.Models;
using Norlanex.Models.Instruments;
using Prism.Events;
using System.Collections.Generic;
using System.ComponentModel;

namespace Norlanex.Infrastructure.Utils
{
    internal sealed class SetCalibratedPositionHelper : EventAggregatorBindableBase
    {
        private readonly IEnumerable<FlowRateBenchmarkItem> _Benchmarks;
        private readonly ChannelConfigurationSub _ChannelConfigSub;
        private readonly E1900FlowProfessor _FlowProfessor;
        private readonly StatusPublisher _StatusPub;

        #region Constructors

        internal SetCalibratedPositionHelper(IEventAggregator eventAggregator, IChannelConfiguration channelConfiguration, E1900FlowProfessor flowProfessor, IEnumerable<FlowRateBenchmarkItem> benchmarks) : base(eventAggregator)
        {
            _StatusPub = new StatusPublisher(eventAggregator, "SetCalibratedPositionHelper", channelConfiguration.Channel.GetDisplayName());
            _ChannelConfigSub = new ChannelConfigurationSub(eventAggregator, flowProfessor.Channel, channelConfiguration);
            _FlowProfessor = flowProfessor;
            _Benchmarks = benchmarks;
            _ChannelConfigSub.PropertyChanged += _ChannelConfigSub_PropertyChanged;
        }

        #endregion Constructors

        #region Private Methods

        private void _ChannelConfigSub_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name must match the property exactly; other property changes are ignored.
            if (e.PropertyName == "CalibratedFlowRateCCMin")
                SetCalibratedPositionFromCalibratedFlowRate();
        }

        private void RaiseCalibratedPositionSuccess(bool value)
        {
            // Without an event aggregator nothing is published; the channel travels as a byte,
            // with the last two arguments left null.
            if (EventAggregator != null)
                EventAggregator.GetEvent<CalibratedPositionSuccessEvent>().Publish(new CalibratedPositionSuccessEventArgs(value, _ChannelConfigSub.Channel.ToByte(), null, null)); 
        }

        private void SetCalibratedPositionFromCalibratedFlowRate()
        {
            var positionAdjustmentData = new PositionAdjustmentData(1, _FlowProfessor.Channel, _ChannelConfigSub.Restrictor, _Benchmarks, _ChannelConfigSub.CalibratedFlowRateCCMin,
                                                                    _FlowProfessor.CurrentStepPosition, _FlowProfessor.MaxStepPosition);
            // The projection is written into positionAdjustmentData rather than returned, so the
            // result is read from its ProjectedPosition afterwards.
            CurrentPositionAdjustmentHelper.SetProjectedPositionForFlowRate(positionAdjustmentData);

            // A missing projection and a projected value of exactly 2000 both count as failure:
            // the controller is left unchanged and false is published.
            if (!positionAdjustmentData.ProjectedPosition.HasValue || positionAdjustmentData.ProjectedPosition.Value == 2000)
            {
                _StatusPub.SetValue(string.Format("CH{0} Could not find calibrated position for {1} cc/min, please set flow rate benchmarks", _ChannelConfigSub.ChannelName, _ChannelConfigSub.FormattedCalibratedFlowRate.ToString()));
                RaiseCalibratedPositionSuccess(false);

                return;
            }

            // Only a successful projection reaches this point, so the controller's calibrated
            // position changes only on success.
            _FlowProfessor.SetPositionAsCalibrated(positionAdjustmentData.ProjectedPosition.Value);
            _StatusPub.SetValue(string.Format("CH{0} Calibrated position set to {1} for sampling flow rate of {2} cc/min", _ChannelConfigSub.ChannelName, positionAdjustmentData.ProjectedPosition.Value, _ChannelConfigSub.FormattedCalibratedFlowRate.ToString()));
            RaiseCalibratedPositionSuccess(true);
        }

        #endregion Private Methods

        #region Internal Methods

        internal void RunSetCalibratedPosition()
        {
            // Grab-sample mode skips only this explicit call; changes to the calibrated flow rate
            // still reach SetCalibratedPositionFromCalibratedFlowRate through the property
            // handler.
            if (_ChannelConfigSub.IsGrabSampleModeEnabled) return;
            SetCalibratedPositionFromCalibratedFlowRate();
        }

        #endregion Internal Methods
    }
}

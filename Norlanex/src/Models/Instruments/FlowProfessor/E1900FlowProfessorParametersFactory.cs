/*
 * Assembles flow device parameters for one channel from the instrument parameters. The device id
 * comes from the channel. Gain and zero come from the channel's calibration item, while atmosphere
 * comes from the calibration set. The maximum step position comes from the channel configuration,
 * and the log directory comes from the current logs path.
 */
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.StepLog.Models;
using BelradorFP.Modules.RX63N;
using Norlanex.Modules.FPCalibration.Models;

namespace Norlanex.Models.Instruments.FlowProfessor
{
    internal static class E1900FlowProfessorParametersFactory
    {
        internal static E1900FlowProfessorParameters Create(InstrumentParameters parameters,
            StepLogItem stepLogItem, bool isEnabled)
        {
            var comport = parameters.Comports.GetFlowProfessorComport(stepLogItem.Channel);

            // A disabled channel gets comport 0 in place of its assigned port; every other
            // parameter is still filled in as usual.
            if (!isEnabled)
            {
                comport = 0;
            }
            IFPCalibrationItem fpConfigurationItem = parameters.FPCalibration.GetFPCalibrationItem(stepLogItem.Channel);

            var config = new E1900FlowProfessorParameters
            {
                EventAggregator = parameters.EventAggregator,
                DeviceId = stepLogItem.Channel.ToByte(),

                Comport = comport,
                CommunicationIntervalMS = 400,
                InitialAtmospherePsia = parameters.FPCalibration.AtmospherePsia,
                InitialGain = fpConfigurationItem.Gain,
                InitialZero = fpConfigurationItem.Zero,

                MaxStepPosition = parameters.Configuration.GetChannelConfiguration(stepLogItem.Channel).MaxStepPosition,
                StepLogItem = stepLogItem,
                LogDirectory = Paths.Current.Logs
            };

            return config;
        }
    }
}

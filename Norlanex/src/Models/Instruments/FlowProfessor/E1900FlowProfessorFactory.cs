/*
 * Builds the flow device for one channel. It looks up the channel's step log item and enabled
 * flag, turns them into a parameter set through E1900FlowProfessorParametersFactory, and
 * constructs the device from that set.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.StepLog.ViewModels;

namespace Norlanex.Models.Instruments.FlowProfessor
{
    internal static class E1900FlowProfessorFactory
    {
        internal static E1900FlowProfessor Create(InstrumentParameters parameters,
            StepLogViewModel stepLogViewModel, Channel channel)
        {
            var stepLogItem = stepLogViewModel.GetStepLogItem(channel);
            var isEnabled = parameters.Configuration.GetChannelConfiguration(channel).IsEnabled;

            var fpParameters = E1900FlowProfessorParametersFactory.Create(parameters, stepLogItem, isEnabled);
            var flowProfessor = new E1900FlowProfessor(fpParameters);
            return flowProfessor;
        }
    }

}

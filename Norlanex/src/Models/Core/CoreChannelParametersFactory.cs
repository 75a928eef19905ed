/*
 * Narrows the boot-up parameters to one channel. The instrument, event aggregator, logs path and
 * view models pass through unchanged, while the channel configuration and system log item are
 * looked up for the given channel.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;

namespace Norlanex.Models.Core
{
    internal static class CoreChannelParametersFactory
    {
        internal static CoreChannelParameters Create(BootUpParameters parameters, Channel channel)
        {
            return new CoreChannelParameters
            {
                EventAggregator = parameters.EventAggregator,
                Instrument = parameters.Instrument,
                LogDirectory = parameters.Paths.Logs,
                ChannelConfiguration = parameters.ViewModels.ConfigurationViewModel.GetChannelConfiguration(channel),
                SystemLogItem = parameters.ViewModels.SystemLogViewModel.GetSystemLogItem(channel),
                ViewModels = parameters.ViewModels
            };
        }
    }
}

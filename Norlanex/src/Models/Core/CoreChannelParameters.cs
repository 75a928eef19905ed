/*
 * Carries the per-channel inputs that CoreChannel and CoreChannelServices read: configuration,
 * event aggregator, instrument, system log entry, view models and log directory.
 * CoreChannelParametersFactory fills these settable properties.
 */
using Norlanex.Models.Instruments;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.SystemLog.Models;
using Prism.Events;

namespace Norlanex.Models.Core
{
    internal sealed class CoreChannelParameters
    {
        public IChannelConfiguration ChannelConfiguration { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        public Instrument Instrument { get; set; }
        public SystemLogItem SystemLogItem { get; set; }
        public ViewModels ViewModels { get; set; }
        public string LogDirectory { get; set; }
    }
}

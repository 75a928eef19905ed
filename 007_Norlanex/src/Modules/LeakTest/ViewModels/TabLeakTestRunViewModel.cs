using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.ViewModels.Channel;
using Norlanex.Modules.LeakTest.Events;
using Norlanex.Modules.LeakTest.Models;
using Prism.Events;

namespace Norlanex.Modules.LeakTest.ViewModels
{
	/// <summary>
	/// Tab for running a leak test on one channel; the parameterless constructor only provides
	/// design-time values.
	/// </summary>
	public sealed class TabLeakTestRunViewModel : BelradorViewModelBase
	{
		public TabLeakTestRunViewModel()
		{
			ChannelName = $"Leak Test Design Time";
			_ChannelConfigurationSub = new ChannelConfigurationSub();
		}
		internal TabLeakTestRunViewModel(
			IEventAggregator eventAggregator,
			Channel channel,
			IChannelConfiguration channelConfiguration)
			: base(eventAggregator)
		{
			// The title is built from the channel's display name, such as "Channel One Leak Test"
			// for channel One.
			ChannelName = $"Channel {channel.GetDisplayName()} Leak Test";
			_ChannelConfigurationSub = new ChannelConfigurationSub(
				eventAggregator,
				channel,
				channelConfiguration);
		}
		
		public string ChannelName { get; }

		readonly ChannelConfigurationSub _ChannelConfigurationSub;
	}
}

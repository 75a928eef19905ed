/*
 * Creates one rotary valve control per channel. Each control gets the whole instrument plus the
 * configuration for its own channel, obtained through GetChannelConfiguration. Both controls share
 * the event aggregator and the instrument, so they differ only in the channel configuration they
 * receive.
 */
using Belrador.MVVM.Events;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Modules.Configuration.Models;
using Prism.Events;
using Norlanex.Models.Instruments;
using Norlanex.Infrastructure.Extensions;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
	public class DiagnosticsRotaryValveViewModel : BelradorViewModelBase
	{
		public RotaryValveControlViewModel CH1RotaryValve { get; set; }
		public RotaryValveControlViewModel CH2RotaryValve { get; set; }

		#region Constructors
		internal DiagnosticsRotaryValveViewModel(IEventAggregator eventAggregator, Instrument instrument, IConfiguration configuration)
			: base(eventAggregator) 
		{
			this.CH1RotaryValve = new RotaryValveControlViewModel(eventAggregator, instrument, configuration.GetChannelConfiguration(Infrastructure.Enums.Channel.One));
			this.CH2RotaryValve = new RotaryValveControlViewModel(eventAggregator, instrument, configuration.GetChannelConfiguration(Infrastructure.Enums.Channel.Two));
		}
		#endregion Constructors
	}
}

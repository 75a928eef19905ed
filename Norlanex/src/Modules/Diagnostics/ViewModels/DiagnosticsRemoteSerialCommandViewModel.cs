/*
 * Holds the instrument configuration and a subscriber for remote serial command diagnostics so a
 * view can bind to both. The subscriber is built from the event aggregator at construction, and
 * the configuration is stored as passed.
 */
using Norlanex.Infrastructure.ViewModels;
using Belrador.MVVM.Events;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using ZenoLogger.Diagnostics;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
	public class DiagnosticsRemoteSerialCommandViewModel : BelradorViewModelBase
	{
		public InstrumentConfigurationViewModel Configuration { get; private set; }

		public RemoteSerialCommandDiagnosticsSubscriber RemoteSerialCommandDiagnostics { get; private set; }

		#region Constructors
		public DiagnosticsRemoteSerialCommandViewModel()
			: base()
		{
			if (this.IsDesignTime)
			{ }
		}
		internal DiagnosticsRemoteSerialCommandViewModel(IEventAggregator eventAggregator, InstrumentConfigurationViewModel configuration)
		{
			this.RemoteSerialCommandDiagnostics = new RemoteSerialCommandDiagnosticsSubscriber(eventAggregator);
			this.Configuration = configuration;
		}
		#endregion Constructors
	}
}

/*
 * Builds the set of child view models that make up one diagnostics screen. Each child gets the
 * same event aggregator and, where it needs them, the instrument, the configuration or the system
 * log view model. The class has no behavior of its own. Children share state only through the
 * objects passed in, and none receives another child, so their construction order carries no
 * dependency.
 */
using Belrador.MVVM.Events;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Models.Instruments;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.SystemLog.ViewModels;
using Prism.Events;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
	public sealed class Diagnostics1900ViewModel : BelradorViewModelBase
	{
		public IntakePumpFlowVoltageOutputViewModel IntakePumpFlowVoltageOutputViewModel { get; private set; }
		public ChannelActiveDiagnosticViewModel ChannelActiveVoltageOutputViewModel { get; private set; }
		public FlowRateVoltageOutputControlViewModel FlowRateVoltageOutputControlViewModel { get; private set; }
		public IntakePumpControlViewModel IntakePumpControlViewModel { get; private set; }
		public LEDsControlViewModel LEDsControlViewModel { get; private set; }
		public PressureVoltageOutputControlViewModel PressureVoltageOutputControlViewModel { get; private set; }
		public SystemLogDiagnosticViewModel SystemLogDiagnosticViewModel { get; private set; }

		#region Constructors
		internal Diagnostics1900ViewModel(IEventAggregator eventAggregator, Instrument instrument, SystemLogViewModel systemLogViewModel, IConfiguration configuration) : base(eventAggregator) 
		{
			// The pump, LED, pump-flow and system-log children take the configuration; the
			// flow-rate, pressure and channel-active children work from the instrument alone.
			this.IntakePumpControlViewModel = new IntakePumpControlViewModel(eventAggregator, instrument, configuration);
			this.SystemLogDiagnosticViewModel = new SystemLogDiagnosticViewModel(eventAggregator, systemLogViewModel, configuration);
			this.LEDsControlViewModel = new LEDsControlViewModel(eventAggregator, instrument, configuration);
			this.FlowRateVoltageOutputControlViewModel = new FlowRateVoltageOutputControlViewModel(eventAggregator, instrument);
			this.PressureVoltageOutputControlViewModel = new PressureVoltageOutputControlViewModel(eventAggregator, instrument);
			this.IntakePumpFlowVoltageOutputViewModel = new IntakePumpFlowVoltageOutputViewModel(eventAggregator, instrument, configuration);
			// The channel-active child is exposed under the property name
			// ChannelActiveVoltageOutputViewModel.
			this.ChannelActiveVoltageOutputViewModel = new ChannelActiveDiagnosticViewModel(eventAggregator, instrument);
		}
		#endregion Constructors
	}
}

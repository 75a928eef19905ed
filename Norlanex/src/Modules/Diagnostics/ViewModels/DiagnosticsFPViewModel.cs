/*
 * Pairs each of the instrument's two flow-professor units with its own diagnostic model, both
 * sharing the event aggregator. FPDiagnosticsControl1 wraps FlowProfessor1 and
 * FPDiagnosticsControl2 wraps FlowProfessor2, and no other state is kept.
 */
using Belrador.MVVM.Events;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Modules.Diagnostics.Models;
using Prism.Events;
using Norlanex.Models.Instruments;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
	public class DiagnosticsFPViewModel : BelradorViewModelBase
	{
		public E1900FlowProfessorDiagnosticModel FPDiagnosticsControl1 { get; private set; }
		public E1900FlowProfessorDiagnosticModel FPDiagnosticsControl2 { get; private set; }

		#region Constructors
		internal DiagnosticsFPViewModel(IEventAggregator eventAggregator, Instrument instrument)
			: base(eventAggregator)
		{
			this.FPDiagnosticsControl1 = new E1900FlowProfessorDiagnosticModel(eventAggregator, instrument.FlowProfessor1);
			this.FPDiagnosticsControl2 = new E1900FlowProfessorDiagnosticModel(eventAggregator, instrument.FlowProfessor2);
		}
		#endregion Constructors
	}
}

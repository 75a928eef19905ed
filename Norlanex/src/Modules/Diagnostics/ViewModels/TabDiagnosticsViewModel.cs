/*
 * Holds the diagnostics tab's three sub-view-models: instrument diagnostics, flow diagnostics and
 * rotary-valve diagnostics. All three are built once from the boot-up parameters.
 */
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Models;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
    public sealed class TabDiagnosticsViewModel : BelradorViewModelBase
    {
        /// <summary>
        /// Creates none of the sub-view-models, so all three properties stay null.
        /// </summary>
        public TabDiagnosticsViewModel()
        {
            bool isDesignMode = IsDesignTime;
        }

        /// <summary>
        /// The instrument and rotary-valve view models receive the same ConfigurationViewModel
        /// instance from the boot-up parameters.
        /// </summary>
        internal TabDiagnosticsViewModel(BootUpParameters parameters)
        {
            Diagnostics1900ViewModel = new Diagnostics1900ViewModel(parameters.EventAggregator, parameters.Instrument, parameters.ViewModels.SystemLogViewModel, parameters.ViewModels.ConfigurationViewModel);
            DiagnosticsFPViewModel = new DiagnosticsFPViewModel(parameters.EventAggregator, parameters.Instrument);
            DiagnosticsRotaryValveViewModel = new DiagnosticsRotaryValveViewModel(parameters.EventAggregator, parameters.Instrument, parameters.ViewModels.ConfigurationViewModel);
        }


        public Diagnostics1900ViewModel Diagnostics1900ViewModel { get; private set; }

        public DiagnosticsFPViewModel DiagnosticsFPViewModel { get; private set; }
        public DiagnosticsRotaryValveViewModel DiagnosticsRotaryValveViewModel { get; private set; }
    }
}

#region Usings
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Models.Core;
using Norlanex.Models.Instruments;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Properties;
using Prism.Events;
using Belrador.MVVM.ViewModels.Base;
using System.Windows;
#endregion

namespace Norlanex.Modules.Diagnostics.ViewModels
{
    /// <summary>
    /// A view model to display diagnostic status..
    /// </summary>
    public sealed class DiagnosticStatusViewModel : BelradorViewModelBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the ViewModel class.
        /// </summary>
        /// <param name="eventAggregator">Used to publish/subscribe to events that are creating by different modules.</param>        
        internal DiagnosticStatusViewModel(IEventAggregator eventAggregator, Core core, Instrument instrument, IConfiguration configuration)
            : base(eventAggregator)
        {
            // This one configuration view model is created first because the same instance is
            // exposed as Configuration and handed to the instrument status and remote serial
            // command children, so all three work against one shared object; it must exist before
            // those constructors run.
            var configurationViewModel = new InstrumentConfigurationViewModel(eventAggregator, configuration);

            // The setting is read once here, and the property is get-only, so a later change to
            // the setting does not update this instance.
            IsDiagnosticMode = Settings.Default.IsDiagnosticMode;

            Configuration = configurationViewModel;
            InstrumentStatusViewModel = new InstrumentStatusViewModel(eventAggregator, configurationViewModel, configuration);
            // The battery status child receives only the event aggregator, so it depends on
            // neither the configuration nor the core.
            BatteryStatusViewModel = new BatteryStatusViewModel(eventAggregator);
            DiagnosticsRemoteSerialCommandViewModel = new DiagnosticsRemoteSerialCommandViewModel(eventAggregator, configurationViewModel);
            // This is the only child given the core object.
            FPPowerResetViewModel = new FPPowerResetViewModel(eventAggregator, core);
        }
        #endregion

        #region Properties
        public bool IsDiagnosticMode { get; }
        /// <summary>
        /// These setters are private and are only assigned in the constructor, so each child view
        /// model stays the same for this object's lifetime.
        /// </summary>
        public BatteryStatusViewModel BatteryStatusViewModel { get; private set; }
        public InstrumentConfigurationViewModel Configuration { get; private set; }
        public DiagnosticsRemoteSerialCommandViewModel DiagnosticsRemoteSerialCommandViewModel { get; private set; }
        public FPPowerResetViewModel FPPowerResetViewModel { get; private set; }
        public InstrumentStatusViewModel InstrumentStatusViewModel { get; private set; }
        #endregion
    }
}

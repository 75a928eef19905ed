/*
 * A view model for the diagnostic view. It shows a live mirror of the system log and of the
 * instrument configuration, and it offers two commands that reset each channel's liters total. The
 * commands act on the SystemLogViewModel held in _SystemLogViewModel, not on the mirror; the
 * mirror sees a reset only through published events.
 */
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.SystemLog.Models.Sub;
using Prism.Events;
using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;

namespace Norlanex.Modules.SystemLog.ViewModels
{
    public sealed class SystemLogDiagnosticViewModel : BelradorViewModelBase
    {
        #region Fields

        private readonly SystemLogViewModel _SystemLogViewModel;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Runs with null aggregators and creates its own SystemLogViewModel, so the resets here
        /// act on that separate instance.
        /// </summary>
        public SystemLogDiagnosticViewModel()
        {
            _SystemLogViewModel = new SystemLogViewModel();
            SystemLog = new SystemLogSub(null);
            Configuration = new InstrumentConfigurationViewModel(null);
            InitializeCommands();
        }

        /// <summary>
        /// Both constructors call this, so both commands always exist.
        /// </summary>
        private void InitializeCommands()
        {
            ResetCH1TotalLitersFlowedCommand = new BelradorCommand(ResetCH1TotalLitersFlowedExecute);
            ResetCH2TotalLitersFlowedCommand = new BelradorCommand(ResetCH2TotalLitersFlowedExecute);
        }
        /// <summary>
        /// The resets act on the log view model passed in, so it must be the instance that owns and
        /// saves the live log. SystemLog starts from that log, and Configuration from the station's
        /// configuration; both then follow their published changes.
        /// </summary>
        internal SystemLogDiagnosticViewModel(IEventAggregator eventAggregator,
            SystemLogViewModel systemLogViewModel, IConfiguration configuration)
        {
            _SystemLogViewModel = systemLogViewModel;
            // SystemLogViewModel implements ISystemLog, so the mirror starts from its current
            // values; republish events are not ignored here.
            SystemLog = new SystemLogSub(eventAggregator, systemLogViewModel);
            Configuration = new InstrumentConfigurationViewModel(eventAggregator, configuration);
            InitializeCommands();
        }

        #endregion Constructors

        #region Properties

        public InstrumentConfigurationViewModel Configuration { get; private set; }

        public BelradorCommand ResetCH1TotalLitersFlowedCommand { get; private set; }

        public BelradorCommand ResetCH2TotalLitersFlowedCommand { get; private set; }

        public SystemLogSub SystemLog { get; private set; }

        #endregion Properties

        #region Methods

        private void ResetCH1TotalLitersFlowedExecute(object obj)
        {
            // Dereferences the channel item, so it needs a log whose items have been loaded or
            // defaulted.
            _SystemLogViewModel.CH1SystemLog.ResetTotalLitersFlowed();
        }

        private void ResetCH2TotalLitersFlowedExecute(object obj)
        {
            _SystemLogViewModel.CH2SystemLog.ResetTotalLitersFlowed();
        }

        #endregion Methods
    }
}

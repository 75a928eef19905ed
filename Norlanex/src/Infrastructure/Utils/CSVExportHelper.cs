/*
 * Writes the data log report to disk as CSV: a header line, then one line per log item from
 * ConvertToCSVString, sent to the configured export path. When export is enabled at construction,
 * the constructor exports once and starts the timer. After that, ExportCSVReport is polled and
 * exports when the interval has passed. A change to EnableCSVExport in the configuration restarts
 * or resets the timer.
 */
using Belrador.Common.Utils;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.ViewModels;
using Norlanex.Modules.DataLog.Models;
using Norlanex.Modules.DataLog.ViewModels;
using Prism.Events;
using System.Collections.Generic;
using System.ComponentModel;
using BelradorFPUtils = BelradorFP.Utils;
namespace Norlanex.Infrastructure.Utils
{
    /// <summary>
    /// CSV Export helper.  Will export the current report in CSV to disk
    /// </summary>
    internal sealed class CSVExportHelper
    {
        #region Fields

        /// <summary>
        /// An export runs once TotalMinutes is no longer below this value. At 59.9 minutes the call
        /// returns; at 60.0 minutes it exports.
        /// </summary>
        private const double EXPORT_INTERVAL_MIN = 60D; // Export CSV every n minutes

        private const string CSV_HEADERS = "\"Channel\",\"Position\",\"Canister Id\",\"Name\",\"Channel State\",\"Start Time\",\"End Time\",\"Duration\",\"Start Psia\",\"Mid Psia\",\"End Psia\",\"Avg Flow Rate\",\"Min Flow Rate\",\"Max Flow Rate\"";
        private readonly BelradorStopwatch _CheckTimer = new BelradorStopwatch();
        private readonly DataLogSequenceViewModel _DataLogSequenceViewModel;
        private readonly ConfigurationSub _ConfigSub;

        #endregion Fields

        #region Constructors

        internal CSVExportHelper(IEventAggregator eventAggregator, IConfiguration initialConfiguration, DataLogSequenceViewModel dataLogSequenceViewModel)
        {
            // The subscription keeps EnableCSVExport and CSVExportPath current as the
            // configuration changes.
            _ConfigSub = new ConfigurationSub(eventAggregator, initialConfiguration);
            _ConfigSub.PropertyChanged += _ConfigSub_PropertyChanged;

            _DataLogSequenceViewModel = dataLogSequenceViewModel;

            // When export is disabled here, the timer is never started and no export is written.
            if (!_ConfigSub.EnableCSVExport) { return; }

            ExportToDisk();

            _CheckTimer.Start();
        }

        #endregion Constructors

        #region Methods

        internal void ExportCSVReport()
        {
            if (_CheckTimer.Elapsed.TotalMinutes < EXPORT_INTERVAL_MIN) { return; }

            _CheckTimer.Restart();

            ExportToDisk();
        }

        /// <summary>
        /// Only EnableCSVExport matters here. Turning it on restarts the interval from zero, so the
        /// first export after enabling comes one full interval later rather than at once.
        /// </summary>
        private void _ConfigSub_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(_ConfigSub.EnableCSVExport)) { return; }

            if (_ConfigSub.EnableCSVExport) { _CheckTimer.Restart(); } else { _CheckTimer.Reset(); }
        }

        private void ExportToDisk()
        {
            // Exporting from a deep clone builds the lines from a snapshot, not from the live
            // collection.
            var csvDataLog = _DataLogSequenceViewModel.DeepCloneOfUnderlyingModel();

            var csvLines = new List<string>() {  CSV_HEADERS };

            csvDataLog.Collection.ToList().ForEach(q => csvLines.Add(q.ConvertToCSVString()));

            BelradorFPUtils.ReportLogHelper.WriteLogToFile(_ConfigSub.CSVExportPath, csvLines, false);
        }

        #endregion Methods
    }
}

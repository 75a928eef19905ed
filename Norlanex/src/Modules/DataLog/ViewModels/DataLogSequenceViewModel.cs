using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using Telerik.Reporting.Processing;
using ZenoLogger.Utils;
using Belrador.MVVM.Collections;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.ViewModels;
using Norlanex.Modules.DataLog.Models;
using Norlanex.Modules.Reports.DataLog;
using Norlanex.Modules.Sequence.Models;
using Norlanex.Infrastructure.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Telerik.Reporting;

namespace Norlanex.Modules.DataLog.ViewModels
{
   /// <summary>
   /// Keeps the instrument's sampling-run log. It autosaves to the default file after every add,
   /// remove or item property change, with a backup copy taken before each save.
   /// </summary>
   public sealed class DataLogSequenceViewModel :
        CollectionViewModelBase<DataLogModel, DataLogSequence, DataLogItem>
    {
        private BackUpFileHelper _BackUpHelper;
        private DataLoggerDataDumpHelper _DataLoggerDataDumpHelper;
        private object _Report;

        /// <summary>
        /// Guards reads of Collection through the property below. Other members that go through
        /// Collection take this lock too.
        /// </summary>
        private readonly object _Lock = new object();

        /// <summary>
        /// Stays false until a load succeeds or a backup restore succeeds. Until then autosave is
        /// blocked, so a failed load can't overwrite the file on disk with an empty log.
        /// </summary>
        private bool _IsInitialLoadDone;
        /// <summary>
        /// Re-entrancy flag. Saving can raise change events that call SaveDataLogToFile again, and
        /// those inner calls return early.
        /// </summary>
        private bool _Working;

        private readonly ConfigurationSub _ConfigurationSub;

        /// <summary>
        /// Default constructor
        /// </summary>
        public DataLogSequenceViewModel()
        {
            // for design time data
            if (IsDesignTime)
            {
                InitializeDesignTimeValues();
                return;
            }

            Initialize();
        }

        /// <summary>
        /// Internal constructor
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="configuration"></param>
        internal DataLogSequenceViewModel(IEventAggregator eventAggregator, IConfiguration configuration)
            : this()
        {
            // Only this constructor creates the subscription. The FileLoaded handler reads
            // _ConfigurationSub, so a view model built with the parameterless constructor must not
            // load a file.
            _ConfigurationSub = new ConfigurationSub(eventAggregator, configuration);
            _ConfigurationSub.PropertyChanged += _ConfigurationSub_PropertyChanged;
        }

        /// <summary>
        /// Sets the default values for the model
        /// </summary>
        protected override void SetModelDefaultValues()
        {
            if (Model == null)
            {
                Model = new DataLogModel();
            }
        }

        /// <summary>
        /// Handle when the App Configuration property has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _ConfigurationSub_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copies only the site name and serial number into the model. Other configuration
            // changes are ignored.
            if (e.PropertyName == "SiteName")
            {
                Model.SiteName = _ConfigurationSub.SiteName;
            }

            if (e.PropertyName == "SerialNumber")
            {
                Model.SerialNumber = _ConfigurationSub.SerialNumber;
            }
        }


        internal DataLogModel DeepCloneOfUnderlyingModel()
        {
            return Model.DeepClone();
        }

        /// <summary>
        /// The data log collection
        /// </summary>
        public new DataLogSequence Collection
        {
            get
            {
                lock (_Lock)
                {
                    return base.Collection;
                }
            }
        }

        /// <summary>
        /// Command to export the data log
        /// </summary>
        public BelradorCommand ExportCommand { get; private set; }

        /// <summary>
        /// The data log report
        /// </summary>
        public object Report
        {
            get { return _Report; }
            private set { SetProperty(ref _Report, value); }
        }

        /// <summary>
        /// Returns the matching data log item for the Sample
        /// </summary>
        /// <param name="sample"></param>
        /// <returns></returns>
        internal DataLogItem GetMatchingDataLog(SequenceItem sample)
        {
            // need if statements here for quicker evaluation (vs nice clean LINQ)
            if (!Collection.Any()) return null;
            // A sample with no start time or a non-positive duration never matches. This also
            // keeps a null start time from matching a log item's null start time.
            if (sample.StartTime == null) return null;
            if (sample.DurationMinutes <= 0) return null;

            // Matches on channel, position and exact start time. If several items match, the first
            // one in collection order is returned.
            return Collection
                .Where(q => sample.Channel == q.Channel && sample.Position == q.Position)
                .Where(q => q.StartTime != null && sample.StartTime == q.StartTime)
                .FirstOrDefault();
        }

        internal void InitializeDataLogDataDumpHelper(IEventAggregator eventAggregator)
        {
            _DataLoggerDataDumpHelper = new DataLoggerDataDumpHelper(eventAggregator);
            _DataLoggerDataDumpHelper.PropertyChanged += _DataLoggerDataDumpHelper_PropertyChanged;
        }

        /// <summary>
        /// Loads the default DataLog file
        /// </summary>
        /// <returns></returns>
        public override bool LoadDefaultFile()
        {
            // When the main file fails and a backup is restored, the restored file is loaded and
            // that result is returned.
            var result = base.LoadDefaultFile();

            // if load fails, try the backup
            if (!result)
            {
                // bail if there isn't a backup
                if (!_BackUpHelper.DoesBackUpExist) return false;

                // bail of if restoring the file doesn't work
                if (!_BackUpHelper.Restore()) return false;

                // load the restored file into the collection
                result = base.LoadDefaultFile();
                if (!result) return false;
            }

            // we only want to save back to file if the data loads properly otherwise it could get overwritten
            _IsInitialLoadDone = true;

            return result;
        }

        /// <summary>
        /// Remove any Invalid Data Log Items
        /// </summary>
        internal void RemoveInvalidDataLogItems()
        {
            if (!Collection.Any()) return;

            // Any item whose channel or position is missing or None cannot be matched to a sample,
            // so it is removed.
            var invalidDataLogItems =
                Collection.Where(q => !q.Channel.HasValue || q.Channel == Channel.None ||
                                      !q.Position.HasValue || q.Position == ChannelPosition.None);

            if (invalidDataLogItems.Any())
            {
                // The query is copied to a list first. Removing while enumerating the live query
                // would throw.
                invalidDataLogItems.ToList().ForEach(q =>
                {
                    Collection.Remove(q);
                });
            }

            // A missing state counts as still running, the same as Sampling. These are the
            // candidates for marking as aborted.
            var invalidRunningChannelStates =
                Collection.Where(q => !q.ChannelState.HasValue || q.ChannelState.Value == ChannelStatus.Sampling);

            if (invalidRunningChannelStates == null) return;

            // One "now" is used for every item, so all of them are judged against the same moment.
            var now = DateTime.Now;
            // A run counts as overdue when start plus duration is before now. For example, a run
            // started at 10:00 with 30 minutes is aborted if checked at 10:31. Runs with no start
            // or no duration are always aborted.
            var abortedRunningChannelState =
                               invalidRunningChannelStates
                                       .Where(q => q.StartTime == null ||
                                                   q.SampleDurationMinutes == null ||
                                                  (q.StartTime.Value.AddMinutes(q.SampleDurationMinutes.Value) < now));

            if (abortedRunningChannelState == null) return;

            // Each state change fires an item property change, which triggers an autosave.
            abortedRunningChannelState.ToList().ForEach(q =>
            {
                q.ChannelState = ChannelStatus.Aborted;

            });
        }

        /// <summary>
        /// Internal save that ensures the save doesn't occur at certain times
        /// </summary>
        internal void SaveDataLogToFile()
        {
            // don't save if the initial load has never completed
            if (!_IsInitialLoadDone) return;

            // never save to file while user is performing a save/load
            if (_Working) return;

            // The backup is taken before the save, so if the write fails the previous contents are
            // kept in the backup.
            _Working = true;

            try
            {
                _BackUpHelper.BackUp();
                base.SaveDefaultExecute(null);
            }
            finally
            {
                _Working = false;
            }
        }

        /// <summary>
        /// Handle when the Collection is modified
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove trigger a save. Other actions such as Reset or Move do not.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                SaveDataLogToFile();
            }
        }

        protected override void OnCollectionItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SaveDataLogToFile();
        }

        /// <summary>
        /// Handle when the Model is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Sends a data dump of the memory held data logs to the event aggregator
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _DataLoggerDataDumpHelper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_DataLoggerDataDumpHelper.IsDataDumpRequested)
            {
                SendDataDump();
            }
        }


        /// <summary>
        /// Runs after each file load. The cleanup and the config stamping both raise change events
        /// that may save the file.
        /// </summary>
        private void DataLogSequenceViewModel_FileLoaded(object sender, string fileName)
        {
            RemoveInvalidDataLogItems();

            // Update model with current config info
            Model.SerialNumber = _ConfigurationSub.SerialNumber;
            Model.SiteName = _ConfigurationSub.SiteName;
        }

        /// <summary>
        /// Determines if the data log can be exported
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool ExportCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Command to export a data log report
        /// </summary>
        /// <param name="parameter"></param>
        private void ExportExecute(object parameter)
        {
            if (parameter == null) return;

            // comma separated string types
            var commandParams = (parameter.ToString().Split(','));

            GenerateReport(commandParams);

            // The report must be generated first, because Save renders whatever is in Report.
            Save(commandParams.First());
        }

        private void GenerateReport(string[] commandParams)
        {
            var instanceReportSource = new InstanceReportSource();
            var report = new DataLogReport();

            // The timestamp becomes the default file name. For example, 2:05 pm on 3 March gives
            // yyyyMMddHHmm = ...03031405.
            report.DocumentName = DateTime.Now.ToString("yyyyMMddHHmm");
            // Both the list and the header are given copies, so rendering does not enumerate the
            // live model.
            report.objectDataSource1.Parameters.First().Value = Model.ShallowClone();
            report.objectDataSource1.Parameters[1].Value = commandParams;
            report.HeaderDataSource.Parameters.First().Value = Model.ShallowClone();
            instanceReportSource.ReportDocument = report;

            Report = instanceReportSource;
        }


        /// <summary>
        /// Returns a CSV formatted string builder of the data log items
        /// </summary>
        /// <returns></returns>
        private StringBuilder GetDataLogItemsAsStringBuilder()
        {
            var sb = new StringBuilder();
            Collection.ToList().ForEach(dataLogItem =>
            {
                // Each line ends with "\n" only, not "\r\n".
                sb.Append(dataLogItem.ConvertToCSVString() + "\n");
            });

            return sb;
        }



        /// <summary>
        /// Initialize the class
        /// </summary>
        private void Initialize()
        {
            //set the default extension and format
            DefaultExtension = "1900V1.DataLog";
            // The backup helper is created after DefaultFolder is set, so it is bound to the
            // resolved default path.
            DefaultSelectedExportFormat = "1900V1.DataLog";
            DefaultFolder = Paths.Current.Database;
            _BackUpHelper = new BackUpFileHelper(DefaultFilePath);

            ExportCommand = new BelradorCommand(ExportExecute, ExportCanExecute, true);

            // setup default model
            Model = new DataLogModel();

            // hook up events
            FileLoaded += DataLogSequenceViewModel_FileLoaded;
        }


        /// <summary>
        /// Initialize the design time values
        /// </summary>
        private void InitializeDesignTimeValues()
        {
            Model = new DataLogModel();
            var testDateTime = DateTime.Now;
            Collection.Add(new DataLogItem
            {
                Channel = Channel.One,
                Position = ChannelPosition.Seven,
                StartTime = testDateTime,
                SampleDurationMinutes = 1,
                EndTime = testDateTime.AddMinutes(1),
                ChannelState = ChannelStatus.Completed
            });
        }

        /// <summary>
        /// Prompt the user to save the report to file
        /// </summary>
        /// <param name="extension"></param>
        private void Save(string extension)
        {
            string format = extension.ToLower();
            var reportProcessor = new ReportProcessor();
            // Telerik expects an upper-case rendering format name such as PDF or XLS.
            var renderingResult = reportProcessor.RenderReport(format.ToUpper(), (InstanceReportSource)Report, null);

            // ask the user where to save the rendered file
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = string.Format("*.{0}", format);

            if (format == "pdf")
            {
                saveFileDialog.Filter = String.Format("Adobe PDF Document (*.{0})|*.{0}", format);
            }

            // This if/else replaces the filter set above. Any format other than xls, including
            // pdf, ends up with the PDF filter.
            if (format == "xls")
            {
                saveFileDialog.Filter = String.Format("Excel Document (*.{0})|*.{0}", format);
            }
            else
            {
                saveFileDialog.Filter = String.Format("Adobe PDF Document (*.{0})|*.{0}", format);
            }
            // The suggested name comes from the document name and the extension chosen by the
            // renderer.
            saveFileDialog.FileName = renderingResult.DocumentName + "." + renderingResult.Extension;
            saveFileDialog.InitialDirectory = DefaultFolder;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(saveFileDialog.OpenFile()))
                {
                    writer.Write(renderingResult.DocumentBytes);
                }
            }
        }

        /// <summary>
        /// Send a data dump of the datalogs back to the Event Aggregator
        /// </summary>
        private void SendDataDump()
        {
            if (!Collection.Any())
            {
                // An empty log is still answered, with an empty string, so the requester always
                // gets a reply.
                _DataLoggerDataDumpHelper.SendDataDump("");
                return;
            }

            var dataLogItemsDump = GetDataLogItemsAsStringBuilder();
            _DataLoggerDataDumpHelper.SendDataDump(dataLogItemsDump.ToString());
        }
    }
}

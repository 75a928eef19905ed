/*
 * Editable, file-backed view model for the whole configuration. It holds one Models.Configuration
 * at a time. Assigning Model stops the ConfigurationPub, moves the channel ErrorsChanged
 * subscriptions to the new model and restarts publishing on it. Changes reported by the publisher
 * mark the file as needing a save and are re-raised here; they may also re-evaluate channel 2 or
 * the rotary-valve hide value. After a file loads, blank or zero settings are filled from
 * ConfigurationFactory defaults, and channel validation errors switch SaveDefaultCommand off and
 * back on.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models;
using Belrador.Common.Modules.HideBehavior.Unfiltered;
using Belrador.MVVM.Commands;
using Belrador.MVVM.Models;
using Belrador.MVVM.ViewModels;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Directories;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.Models.LeakCheck;
using Prism.Events;
using System.ComponentModel;
using System.Windows.Forms;

namespace Norlanex.Modules.Configuration.ViewModels
{
    public class ConfigurationViewModel
        : IOViewModelBase<Models.Configuration>, IConfiguration, IFileViewModel<Models.Configuration>, IRefreshable
    {
        #region --- Fields ---

        /// <summary>
        /// Null when the object is built through the public constructor.
        /// </summary>
        private readonly IEventAggregator _EventAggregator;
        /// <summary>
        /// Created only in the internal constructor; otherwise it stays null and
        /// PublishUsesRotaryValveHideItems does nothing.
        /// </summary>
        private readonly HideBehaviorUnfilteredPublisher<bool> _HideBehaviorPublisher;
        private Models.Configuration _Model;
        private ConfigurationPub _Publisher;

        #endregion

        #region --- Constructors ---

        /// <summary>
        /// At design time this loads default values and skips event subscription. Otherwise it
        /// starts with an empty model and no event aggregator or hide publisher.
        /// </summary>
        public ConfigurationViewModel()
        {
            if (IsDesignTime)
            {
                InitializeDesignTimeValues();
                return;
            }

            Initialize();
        }

        /// <summary>
        /// Both fields are set before Initialize, which builds the ConfigurationPub from
        /// _EventAggregator.
        /// </summary>
        internal ConfigurationViewModel(IEventAggregator eventAggregator)
        {
            _EventAggregator = eventAggregator;
            _HideBehaviorPublisher = new HideBehaviorUnfilteredPublisher<bool>(eventAggregator, "UsesRotaryValve");
            Initialize();
        }

        #endregion

        #region --- IConfiguration Interface ---

        /// <summary>
        /// The concrete channel type is public for binding and editing. The explicit IConfiguration
        /// member below returns the same object as IChannelConfiguration.
        /// </summary>
        public ChannelConfiguration Channel1Configuration
        {
            get { return Model.Channel1Configuration; }
            set { Model.Channel1Configuration = value; }
        }

        protected override void SetModelDefaultValues()
        {
            SetDefaultValues();
        }

        IChannelConfiguration IConfiguration.Channel1Configuration
        {
            get { return Channel1Configuration; }
        }

        public ChannelConfiguration Channel2Configuration
        {
            get { return Model.Channel2Configuration; }
            set { Model.Channel2Configuration = value; }
        }

        IChannelConfiguration IConfiguration.Channel2Configuration
        {
            get { return Channel2Configuration; }
        }

        public bool EnableSamplingLog
        {
            get { return Model.EnableSamplingLog; }
            set { Model.EnableSamplingLog = value; }
        }

        public bool IsDataLoggerEnabled
        {
            get { return Model.IsDataLoggerEnabled; }
            set { Model.IsDataLoggerEnabled = value; }
        }

        public bool IsFPResetDisplayEnabled
        {
            get { return Model.IsFPResetDisplayEnabled; }
            set { Model.IsFPResetDisplayEnabled = value; }
        }



        public bool KeepCanisterIdOnSequenceItemClear
        {
            get { return Model.KeepCanisterIdOnSequenceItemClear; }
            set { Model.KeepCanisterIdOnSequenceItemClear = value; }
        }

        ILeakCheckConfiguration IConfiguration.LeakCheckConfiguration
        {
            get { return LeakCheckConfiguration; }
        }

        public LeakCheckConfiguration LeakCheckConfiguration
        {
            get { return Model.LeakCheckConfiguration; }
            set { Model.LeakCheckConfiguration = value; }
        }

        public NumberOfChannels NumberOfChannels
        {
            get { return Model.NumberOfChannels; }
            set { Model.NumberOfChannels = value; }
        }

        public string SerialNumber
        {
            get { return Model.SerialNumber; }
            set { Model.SerialNumber = value; }
        }

        public string SiteName
        {
            get { return Model.SiteName; }
            set { Model.SiteName = value; }
        }

        /// <summary>
        /// Read-only here. Its changes arrive through Publisher_PropertyChanged, which also
        /// refreshes the hide value.
        /// </summary>
        public bool UsesRotaryValve
        {
            get { return Model.UsesRotaryValve; }
        }

        #endregion

        #region --- Model Overrides ---

        /// <summary>
        /// Order matters here. The channel getters read Model, so the old model's ErrorsChanged
        /// handlers must be removed before _Model is replaced. Publishing is stopped on the old
        /// model before the swap and started on the new value after it.
        /// </summary>
        protected override Models.Configuration Model
        {
            get { return _Model; }
            set
            {
                if (_Publisher != null)
                {
                    _Publisher.StopPublishing();
                }

                UnsubscribeFromChannelConfigurationErrorsChanged();

                _Model = value;

                SubscribeToChannelConfigurationErrorsChanged();

                if (_Publisher != null)
                {
                    _Publisher.StartPublishing(value);
                }
            }
        }

        #endregion

        #region --- CSV Export ---

        public BelradorCommand SelectCSVExportFolderCommand { get; private set; }

        public string CSVExportPath => Model.CSVExportPath;

        public string CSVExportFolderPath
        {
            get => Model.CSVExportFolderPath;
            set => Model.CSVExportFolderPath = value;
        }

        public bool EnableCSVExport
        {
            get => Model.EnableCSVExport;
            set => Model.EnableCSVExport = value;
        }

        public string CSVExportFileName
        {
            get => Model.CSVExportFileName;
            set => Model.CSVExportFileName = value;
        }

        public bool AbortSampleOnMotorStall
        {
            get => Model.AbortSampleOnMotorStall;
            set => Model.AbortSampleOnMotorStall = value;
        }



        #endregion

        #region --- Methods ---

        public RestrictorAssembly RestrictorAssembly
        {
            get => Model.RestrictorAssembly;
            set => Model.RestrictorAssembly = value;
        }

        /// <summary>
        /// Requires _Publisher. Sends every published value again and then the rotary-valve hide
        /// value, so listeners receive the current state.
        /// </summary>
        public void Refresh()
        {
            _Publisher.RepublishAll();
            PublishUsesRotaryValveHideItems();
        }

        /// <summary>
        /// Delegates to the model's own ShallowClone.
        /// </summary>
        public Models.Configuration ShallowCloneOfUnderLyingModel()
        {
            return Model.ShallowClone();
        }

        internal void SetDefaultValues()
        {
            Model.SetDefaultValues();
        }

        /// <summary>
        /// Channel errors always disable SaveDefaultCommand. With no channel errors, the command is
        /// enabled only if this view model's HasErrors is false; otherwise it is left as it is.
        /// </summary>
        private void ChannelConfiguration_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            if (GetDoesAnyChannelConfigurationHaveErrors())
            {
                SaveDefaultCommand.Disable();
            }
            else if (!HasErrors)
            {
                SaveDefaultCommand.Enable();
            }
        }

        /// <summary>
        /// Repairs values a loaded file left unset. A blank CSV folder or file name,
        /// RestrictorAssembly.None, and a zero MinEndPsia, MaxEndPsia or MaxStepPosition each take
        /// the matching ConfigurationFactory default. For example, a file with a channel 2
        /// MaxEndPsia of 0 gets channel 2's default MaxEndPsia. Each check builds a fresh default
        /// configuration.
        /// </summary>
        private void ConfigurationViewModel_FileLoaded(object sender, string fileName)
        {
            if (Model != null)
            {
                // Runs before the per-channel repairs below.
                Model.DisableOrEnableChannel2();
            }

            if (string.IsNullOrWhiteSpace(CSVExportFolderPath))
            {
                CSVExportFolderPath = ConfigurationFactory.CreateDefault().CSVExportFolderPath;
            }

            if (string.IsNullOrWhiteSpace(CSVExportFileName))
            {
                CSVExportFileName = ConfigurationFactory.CreateDefault().CSVExportFileName;
            }

            if (RestrictorAssembly == RestrictorAssembly.None)
            {
                RestrictorAssembly = RestrictorAssembly.Traditional;
            }

            if (Channel1Configuration != null && Channel1Configuration.MinEndPsia == 0d)
            {
                Channel1Configuration.MinEndPsia = ConfigurationFactory.CreateDefault().Channel1Configuration.MinEndPsia;
            }

            if (Channel1Configuration != null && Channel1Configuration.MaxEndPsia == 0d)
            {
                Channel1Configuration.MaxEndPsia = ConfigurationFactory.CreateDefault().Channel1Configuration.MaxEndPsia;
            }

            if (Channel1Configuration != null && Channel1Configuration.MaxStepPosition == 0d)
            {
                Channel1Configuration.MaxStepPosition = ConfigurationFactory.CreateDefault().Channel1Configuration.MaxStepPosition;
            }

            // A channel with NumberOfPositions.One has continuous sampling switched off; the same
            // rule is applied to channel 2 below.
            if (Channel1Configuration != null && Channel1Configuration.NumberOfPositions == NumberOfPositions.One)
            {
                Channel1Configuration.EnableContinuousSampling = false;
            }

            if (Channel2Configuration != null && Channel2Configuration.MinEndPsia == 0d)
            {
                Channel2Configuration.MinEndPsia = ConfigurationFactory.CreateDefault().Channel2Configuration.MinEndPsia;
            }

            if (Channel2Configuration != null && Channel2Configuration.MaxEndPsia == 0d)
            {
                Channel2Configuration.MaxEndPsia = ConfigurationFactory.CreateDefault().Channel2Configuration.MaxEndPsia;
            }

            if (Channel2Configuration != null && Channel2Configuration.MaxStepPosition == 0d)
            {
                Channel2Configuration.MaxStepPosition = ConfigurationFactory.CreateDefault().Channel2Configuration.MaxStepPosition;
            }

            if (Channel2Configuration != null && Channel2Configuration.NumberOfPositions == NumberOfPositions.One)
            {
                Channel2Configuration.EnableContinuousSampling = false;
            }
        }

        private void SelectCSVExportFolderExecute(object obj)
        {
            // The dialog is disposed by the using block. The folder changes only on OK with a
            // non-blank path, so cancelling keeps the current one.
            using (var folderBrowserDialog = new FolderBrowserDialog())
            {
                if((folderBrowserDialog.ShowDialog() == DialogResult.OK) && (!string.IsNullOrWhiteSpace(folderBrowserDialog.SelectedPath)))
                {
                    CSVExportFolderPath = folderBrowserDialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Returns false when there is no model, since the channel getters would dereference it.
        /// </summary>
        private bool GetDoesAnyChannelConfigurationHaveErrors()
        {
            if (_Model == null)
            {
                return false;
            }

            var hasErrors = false;

            if (Channel1Configuration != null && Channel1Configuration.HasErrors)
            {
                hasErrors = true;
            }

            if (Channel2Configuration != null && Channel2Configuration.HasErrors)
            {
                hasErrors = true;
            }

            return hasErrors;
        }

        /// <summary>
        /// _Publisher must exist before Model is assigned, so that the setter starts publishing the
        /// empty model. Events are hooked last.
        /// </summary>
        private void Initialize()
        {
            // The default extension and the export format use the same string.
            DefaultExtension = "1900V1.Config";
            DefaultSelectedExportFormat = "1900V1.Config";
            DefaultFolder = Paths.Current.Configuration;

            _Publisher = new ConfigurationPub(_EventAggregator);
            Model = ConfigurationFactory.CreateEmpty();

            SelectCSVExportFolderCommand = new BelradorCommand(SelectCSVExportFolderExecute, true);


            SubscribeToEvents();
        }

        /// <summary>
        /// Uses the same defaults as Initialize, but with a fully populated default model and no
        /// event subscriptions.
        /// </summary>
        private void InitializeDesignTimeValues()
        {
            DefaultExtension = "1900V1.Config";
            DefaultSelectedExportFormat = "1900V1.Config";
            DefaultFolder = Paths.Current.Configuration;

            _Publisher = new ConfigurationPub(_EventAggregator);
            Model = ConfigurationFactory.CreateDefault();
            SelectCSVExportFolderCommand = new BelradorCommand(SelectCSVExportFolderExecute, true);
        }

        /// <summary>
        /// Any published change marks the file as unsaved and clears the saved-at text before the
        /// name is re-raised here.
        /// </summary>
        private void Publisher_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RequireSave = true;
            FileSavedAt = "";
            RaisePropertyChanged(e.PropertyName);

            // A change to NumberOfChannels re-evaluates channel 2 on the model.
            if (e.PropertyName == "NumberOfChannels" && Model != null)
            {
                Model.DisableOrEnableChannel2();
            }

            if (e.PropertyName == "UsesRotaryValve")
            {
                PublishUsesRotaryValveHideItems();
            }
        }

        /// <summary>
        /// Both guards return without publishing. The hide publisher exists only when an event
        /// aggregator was given, and UsesRotaryValve reads Model.
        /// </summary>
        private void PublishUsesRotaryValveHideItems()
        {
            if (_HideBehaviorPublisher == null)
            {
                return;
            }

            if (Model == null)
            {
                return;
            }

            _HideBehaviorPublisher.SetValue(UsesRotaryValve);
        }

        private readonly object _SaveLock = new object();

        /// <summary>
        /// Skipped while a file is loading; the lock stops concurrent calls from saving at the same
        /// time.
        /// </summary>
        private void SafeSaveDefaultExecute()
        {
            if (IsFileLoading)
            {
                return;
            }

            lock (_SaveLock)
            {
                SaveDefaultExecute(null);
            }
        }

        private void SetDesignTimeValues()
        {
            if (Model != null)
            {
                Model.SetDefaultValues();
            }
        }

        /// <summary>
        /// Does nothing when there is no model; otherwise it attaches the handler to the current
        /// model's channels.
        /// </summary>
        private void SubscribeToChannelConfigurationErrorsChanged()
        {
            if (_Model == null)
            {
                return;
            }

            if (Channel1Configuration != null)
            {
                Channel1Configuration.ErrorsChanged += ChannelConfiguration_ErrorsChanged;
            }

            if (Channel2Configuration != null)
            {
                Channel2Configuration.ErrorsChanged += ChannelConfiguration_ErrorsChanged;
            }
        }

        private void SubscribeToEvents()
        {
            _Publisher.PropertyChanged += Publisher_PropertyChanged;
            FileLoaded += ConfigurationViewModel_FileLoaded;
        }

        private void UnsubscribeFromChannelConfigurationErrorsChanged()
        {
            if (_Model == null)
            {
                return;
            }

            if (Channel1Configuration != null)
            {
                Channel1Configuration.ErrorsChanged -= ChannelConfiguration_ErrorsChanged;
            }

            if (Channel2Configuration != null)
            {
                Channel2Configuration.ErrorsChanged -= ChannelConfiguration_ErrorsChanged;
            }
        }

        private void UnsubscribeFromEvents()
        {
            _Publisher.PropertyChanged -= Publisher_PropertyChanged;
            FileLoaded -= ConfigurationViewModel_FileLoaded;
        }

        #endregion

        #region --- Private ---

        private bool _Disposed;

        /// <summary>
        /// _Publisher is set to null before Model is, so the setter only unsubscribes the channel
        /// errors and neither stops nor restarts a publisher. base.Dispose runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    UnsubscribeFromEvents();
                    _Publisher?.Dispose();
                }

                _Publisher = null;
                Model = null;

                _Disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}

/*
 * Owns the system log model, which it loads from and saves to a file in the configuration folder,
 * falling back to a backup copy. EnablePublishing wraps the model in a publish control and
 * attaches Model_PropertyChanged to _SystemLogSub, a mirror that ignores replays. Each live change
 * that comes back through the aggregator then triggers SaveToFile. Saving stays off until a load
 * has succeeded and runs under a lock with a guard against re-entry. The intended order is:
 * construct, LoadDefaultFile, EnablePublishing, then RePublish when needed.
 */
using System;
using System.ComponentModel;
using Norlanex.Infrastructure.Directories;
using Norlanex.Modules.SystemLog.Models;
using Norlanex.Infrastructure.Enums;
using Belrador.MVVM.ViewModels;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Utils;
using Norlanex.Modules.SystemLog.Models.Pub;
using Norlanex.Modules.SystemLog.Models.Sub;
using Prism.Events;

namespace Norlanex.Modules.SystemLog.ViewModels
{
    public class SystemLogViewModel : IOViewModelBase<Models.SystemLog>, IFileViewModel<Models.SystemLog>, Models.ISystemLog, IDisposable
    {
        #region Fields

        /// <summary>
        /// Created in Initialize over DefaultFilePath; it backs up the file before each save and
        /// restores it when a load fails.
        /// </summary>
        private BackUpFileHelper _BackUpHelper;

        private readonly IEventAggregator _EventAggregator;
        /// <summary>
        /// EnablePublishing checks this so the publish control is built only once.
        /// </summary>
        private bool _IsPublishEnabled;
        private Models.SystemLog _Model;
        private SystemLogPublishControl _SystemLogPublishControl;
        private SystemLogSub _SystemLogSub;
        private bool _Working;
        private readonly object _SaveLock = new object();
        #region IDisposable Support

        private bool _Disposed;
        /// <summary>
        /// Set only by LoadDefaultFile; until then SaveToFile does nothing, so defaults never
        /// overwrite a file that was not read.
        /// </summary>
        private bool _IsInitialLoadDone;

        #endregion IDisposable Support
        #endregion Fields

        #region Constructors

        public SystemLogViewModel()
        {
            Initialize();
        }

        /// <summary>
        /// The public constructor leaves _EventAggregator null, so its publish control and mirror
        /// have no aggregator.
        /// </summary>
        internal SystemLogViewModel(IEventAggregator eventAggregator)
        {
            _EventAggregator = eventAggregator;
            Initialize();
        }


        #endregion Constructors

        #region Properties

        #region Model Properties

        public SystemLogItem CH1SystemLog
        {
            get { return Model.CH1SystemLog; }
            set { Model.CH1SystemLog = value; }
        }

        public SystemLogItem CH2SystemLog
        {
            get { return Model.CH2SystemLog; }
            set { Model.CH2SystemLog = value; }
        }

        public double IntakePumpAmbientVoltage
        {
            get { return Model.IntakePumpAmbientVoltage; }
            set { Model.IntakePumpAmbientVoltage = value; }
        }

        ISystemLogItem ISystemLog.CH1SystemLog { get { return CH1SystemLog; } }

        ISystemLogItem ISystemLog.CH2SystemLog { get { return CH2SystemLog; } }

        public DateTime LastReBootTime
        {
            get { return Model.LastReBootTime; }
            set { Model.LastReBootTime = value; }
        }

        public DateTime ReBootTime
        {
            get { return Model.ReBootTime; }
            set { Model.ReBootTime = value; }
        }

        /// <summary>
        /// The setter disposes the old model, which nulls its channel items; anyone still holding
        /// the old instance then sees null items.
        /// </summary>
        protected override Models.SystemLog Model
        {
            get { return _Model; }
            set
            {
                if (_Model != null)
                {
                    _Model.Dispose();
                    _Model = null;
                }

                _Model = value;
            }
        }

        /// <summary>
        /// Copies both channel items, the intake pump voltage and the reboot times.
        /// </summary>
        public Models.SystemLog ShallowCloneOfUnderLyingModel()
        {
            return Model.ShallowClone();
        }

        #endregion Model Properties

        #endregion Properties

        #region Methods

        internal void EnablePublishing()
        {
            if (_IsPublishEnabled)
            {
                return;
            }

            // Wraps whichever model instance is current at this call.
            _SystemLogPublishControl = new SystemLogPublishControl(_EventAggregator, _Model);
            SubscribeToEvents();

            _IsPublishEnabled = true;
        }

        /// <summary>
        /// First try then the backup
        /// </summary>
        /// <returns></returns>
        public override bool LoadDefaultFile()
        {
            // First try then the backup
            var loadDefaultResult = base.LoadDefaultFile();

            // Trace: the first load fails, a backup exists, Restore and the second load succeed,
            // so saving is enabled but the method still returns false, the first attempt's result.
            if (loadDefaultResult == false)
            {
                // Anything wrong and outta here (false)
                if (_BackUpHelper.DoesBackUpExist == false) return false;
                // Anything wrong and outta here (false)
                if (_BackUpHelper.Restore() == false || base.LoadDefaultFile() == false) return false;
            }

            _IsInitialLoadDone = true;

            return loadDefaultResult;
        }

        /// <summary>
        /// Creates a model if there is none; its SetDefaultValues then replaces both channel items.
        /// </summary>
        protected override void SetModelDefaultValues()
        {
            if (Model == null)
            {
                Model = new Models.SystemLog();
            }

            Model.SetDefaultValues();
        }

        internal void RePublish()
        {
            if (_SystemLogPublishControl != null)
            {
                _SystemLogPublishControl.RePublish();
            }
        }

        /// <summary>
        /// Runs on every change the mirror relays, through Model_PropertyChanged.
        /// </summary>
        internal void SaveToFile()
        {
            if (_IsInitialLoadDone == false)
            {
                return;
            }

            lock (_SaveLock)
            {
                // The lock is re-entrant, so a save re-entered on the same thread finds _Working
                // true and returns; other threads wait for the lock and then save.
                if (_Working)
                {
                    return;
                }

                _Working = true;

                try
                {
                    // The current file is backed up before it is overwritten.
                    _BackUpHelper.BackUp();

                    SaveDefaultExecute(null);
                }
                finally
                {
                    // finally resets the guard even when the save throws; the exception still
                    // propagates.
                    _Working = false;
                }
            }
        }

        private void Initialize()
        {
            // The extension and the folder are set before DefaultFilePath is read below.
            DefaultExtension = "1900V1.SystemLog";
            DefaultSelectedExportFormat = "1900V1.SystemLog";
            DefaultFolder = Paths.Current.Configuration;

            _BackUpHelper = new BackUpFileHelper(DefaultFilePath);

            // The mirror ignores republish events, so RePublish does not trigger saves.
            _SystemLogSub = new SystemLogSub(_EventAggregator, true);

            Model = new Models.SystemLog();
            FileLoaded += SystemLogViewModel_FileLoaded;
        }

        /// <summary>
        /// Fills in missing channel logs after a file has been loaded.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="fileName">Name of the file.</param>
        private void SystemLogViewModel_FileLoaded(object sender, string fileName)
        {
            // A file without channel entries gets default items, so later code can rely on both
            // being present.
            if (Model.CH1SystemLog == null)
            {
                Model.CH1SystemLog = SystemLogItemFactory.CreateDefault(Channel.One);
            }
            if (Model.CH2SystemLog == null)
            {
                Model.CH2SystemLog = SystemLogItemFactory.CreateDefault(Channel.Two);
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the Model control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any relayed change, including "channel:Property" names, saves the model, not the
            // mirror.
            SaveToFile();
        }

        private void SubscribeToEvents()
        {
            if (_SystemLogSub != null)
            {
                _SystemLogSub.PropertyChanged -= Model_PropertyChanged;
                _SystemLogSub.PropertyChanged += Model_PropertyChanged;
            }

            // Only now does the publish control start watching the model.
            if (_SystemLogPublishControl != null)
            {
                _SystemLogPublishControl.EnablePublishing();
            }
        }

        /// <summary>
        /// Leaves the publish control running; Dispose disposes it separately.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            if (_SystemLogSub != null)
            {
                _SystemLogSub.PropertyChanged -= Model_PropertyChanged;
            }
        }

        #region IDisposable Support

        protected override void Dispose(bool disposing)
        {
            if (_Disposed == false)
            {
                if (disposing)
                {
                    // Detaches the save handler first, so disposing the mirror cannot trigger a
                    // save.
                    UnsubscribeFromEvents();

                    if (_SystemLogSub != null)
                    {
                        _SystemLogSub.Dispose();
                    }

                    if (_Model != null)
                    {
                        _Model.Dispose();
                    }

                    if (_SystemLogPublishControl != null)
                    {
                        _SystemLogPublishControl.Dispose();
                    }
                }

                _SystemLogSub = null;

                _Model = null;
                _SystemLogPublishControl = null;
                _Disposed = true;
            }

            // The base Dispose runs on every call, even when this instance was already disposed.
            base.Dispose(disposing);
        }

        #endregion IDisposable Support

        #endregion Methods
    }
}

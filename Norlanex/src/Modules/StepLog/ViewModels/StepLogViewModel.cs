/*
 * Loads, saves and publishes the step log file for both channels. Initialize sets up the file
 * location, a backup helper, the event-fed StepLogSub and an empty model. Loading a file fills in
 * any missing channel item with defaults. After EnablePublishing, the model's items are published
 * on the event aggregator, and each non-timestamp change reported by StepLogSub stamps that
 * channel's item with the current time, backs up the file and saves it. Saving is held off until
 * the default file, or its restored backup, has loaded.
 */
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Utils;
using Norlanex.Modules.StepLog.Models;
using Norlanex.Modules.StepLog.Models.Pub;
using Norlanex.Modules.StepLog.Models.Sub;
using Prism.Events;
using System;
using System.Linq;

namespace Norlanex.Modules.StepLog.ViewModels
{
    public sealed class StepLogViewModel : IOViewModelBase<Models.StepLog>, IStepLog
    {
        #region Constructors

        internal StepLogViewModel(IEventAggregator eventAggregator)
        {
            _EventAggregator = eventAggregator;
            Initialize();
        }

        public StepLogViewModel()
        {
            Initialize();
        }

        #endregion Constructors

        #region Fileds

        private BackUpFileHelper _BackUpHelper;
        private Models.StepLog _Model;
        private StepLogPublishControl _StepLogPublishControl;
        private StepLogSub _StepLogSub;
        private readonly IEventAggregator _EventAggregator;
        private bool _IsPublishEnabled;
        private bool _Working;
        private readonly object _SaveLock = new object();
        private bool _Disposed;
        private bool _IsInitialLoadDone;
        #endregion Fileds

        #region IStepLog Interface

        #region Properties

        public StepLogItem CH1StepLog
        {
            get { return Model.CH1StepLog; }
            set { Model.CH1StepLog = value; }
        }

        public StepLogItem CH2StepLog
        {
            get { return Model.CH2StepLog; }
            set { Model.CH2StepLog = value; }
        }

        IStepLogItem IStepLog.CH1StepLog => CH1StepLog;

        IStepLogItem IStepLog.CH2StepLog => CH2StepLog;

        /// <summary>
        /// The previous model and its channel items are disposed before the new model is stored.
        /// Any reference to the old items held elsewhere then points at disposed objects.
        /// </summary>
        protected override Models.StepLog Model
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

        #endregion Properties

        #region PublicExecutes

        /// <summary>
        /// This runs only once. The publish control captures _Model and its two channel items as
        /// they are now, so a later Model assignment is not picked up by it.
        /// </summary>
        internal void EnablePublishing()
        {
            if (_IsPublishEnabled)
            {
                return;
            }
            _StepLogPublishControl = new StepLogPublishControl(_EventAggregator, _Model);
            SubscribeToEvents();
            _IsPublishEnabled = true;
        }

        protected override void SetModelDefaultValues()
        {
            SetDefaultValues();
        }

        /// <summary>
        /// If the default file fails to load, the backup is restored and loaded. Initial load then
        /// counts as done, but the return value still reflects only the default file. With no
        /// backup, or a restore that fails or does not load, saving stays disabled.
        /// </summary>
        public override bool LoadDefaultFile()
        {
            var ret = base.LoadDefaultFile();
            if (!ret)
            {
                if (_BackUpHelper.DoesBackUpExist)
                {
                    if (!_BackUpHelper.Restore() || !base.LoadDefaultFile())
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            // SaveDataLogToFile returns at once until this flag is set, so a change reported
            // before a successful load does not write the file.
            _IsInitialLoadDone = true;
            return ret;
        }
        #endregion PublicExecutes

        #endregion IStepLog Interface

        #region Methods

        private void Initialize()
        {
            // The extension and folder are set before the backup helper is created from
            // DefaultFilePath.
            base.DefaultExtension = "1900V1.StepLog";
            base.DefaultSelectedExportFormat = "1900V1.StepLog";
            base.DefaultFolder = Paths.Current.Configuration;
            _BackUpHelper = new BackUpFileHelper(DefaultFilePath);
            _StepLogSub = new StepLogSub(_EventAggregator);
            Model = new Models.StepLog();
            base.FileLoaded += StepLogViewModel_FileLoaded;
        }

        /// <summary>
        /// A loaded file that lacks a channel item gets a default item for that channel, so both
        /// channels are always present afterward.
        /// </summary>
        private void StepLogViewModel_FileLoaded(object sender, string fileName)
        {
            if (Model.CH1StepLog == null)
            {
                Model.CH1StepLog = StepLogItemFactory.CreateDefault(Channel.One);
            }

            if (Model.CH2StepLog == null)
            {
                Model.CH2StepLog = StepLogItemFactory.CreateDefault(Channel.Two);
            }
        }

        private void SetDefaultValues()
        {
            Model.SetDefaultValues();
        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Names containing TimeStamp, such as a relayed LastLoggedTimeStamp change, are
            // skipped so that stamping and saving do not start another save.
            if (e.PropertyName.Contains("TimeStamp"))
                return;

            Channel channel = Channel.None;

            // Any name without channel one's display name as its prefix is treated as channel two.
            if (e.PropertyName.StartsWith(Channel.One.GetDisplayName()))
            {
                channel = Channel.One;
            }
            else
            {
                channel = Channel.Two;
            }

            SaveFileAndUpdateTimeStamp(channel);

            var chan = this.GetStepLogItem(channel);
        }

        internal void SaveDataLogToFile()
        {
            if (!_IsInitialLoadDone)
                return;

            lock (_SaveLock)
            {
                // Monitor locks are re-entrant, so this flag is what stops a nested call on the
                // same thread from starting a second save. Calls from other threads wait on the
                // lock and then save in turn.
                if (_Working)
                    return;

                _Working = true;

                try
                {
                    // The current file is backed up before it is overwritten. That gives
                    // LoadDefaultFile a copy to restore if the saved file later fails to load.
                    _BackUpHelper.BackUp();

                    base.SaveDefaultExecute(null);
                }
                finally
                {
                    _Working = false;
                }
            }
        }

        private void SaveFileAndUpdateTimeStamp(Channel channel)
        {
            DateTime dt = DateTime.Now;

            var item = this.GetStepLogItem(channel);

            // A channel with no item here is not stamped, and nothing is saved.
            if (item == null)
                return;

            item.SetNewTimeStamp(dt);

            SaveDataLogToFile();
        }

        private void SubscribeToEvents()
        {
            _StepLogSub.PropertyChanged += Model_PropertyChanged;
            _StepLogPublishControl.EnablePublishing();
        }

        private void UnsubscribeFromEvents()
        {
            _StepLogSub.PropertyChanged -= Model_PropertyChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                // Only an explicit Dispose detaches from StepLogSub and disposes it, the model and
                // the publish control. The finalizer path only clears the references, and the base
                // class then runs its own disposal.
                if (disposing)
                {
                    UnsubscribeFromEvents();
                    if (_StepLogSub != null)
                    {
                        _StepLogSub.Dispose();
                    }
                    if (_Model != null)
                    {
                        _Model.Dispose();
                    }
                    if (_StepLogPublishControl != null)
                    {
                        _StepLogPublishControl.Dispose();
                    }
                }
                _Model = null;
                _StepLogSub = null;
                _StepLogPublishControl = null;
                _Disposed = true;
            }
            base.Dispose(disposing);
        }
        #endregion Methods
    }
}

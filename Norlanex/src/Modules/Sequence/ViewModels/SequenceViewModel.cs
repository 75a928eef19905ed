/*
 * View model for the sequence table. It loads and saves the table as the default file with a
 * backup copy, rebuilds rows from the configuration, and exposes the row commands. The internal
 * constructor wires the configuration, backup helper, rows and commands; the parameterless one
 * only builds a design-time table. Saving is refused until the first load has succeeded. Changes
 * to SelectedItems re-query the commands' CanExecute and track the first row selected.
 */
using System;
using System.Linq;
using Norlanex.Infrastructure.Extensions;
using Belrador.Common.Modules.Sequence.Enums;
using Belrador.Common.Modules.Sequence.ViewModels;
using Belrador.Logging;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Utils;
using Norlanex.Modules.Configuration.ViewModels;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Sequence.Models;
using Prism.Events;
using Belrador.MVVM.Commands;
using Belrador.MVVM.Models.Base;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Norlanex.Modules.Sequence.ViewModels
{
    public sealed class SequenceViewModel : SequenceViewModelBase<SequenceModel, SequenceCollection, SequenceItem>
    {
        private BackUpFileHelper _BackUpHelper;
        private readonly ConfigurationSub _Configuration;
        private readonly IEventAggregator _EventAggregator;        
        private bool _Working;
        private bool _IsInitialLoadDone;

        public SequenceViewModel()
        {
            InitializeDesignTimeValues();
        }     

        internal SequenceViewModel(IEventAggregator eventAggregator, IConfiguration initial)
        {
            _EventAggregator = eventAggregator;
            _Configuration = new ConfigurationSub(eventAggregator, initial);
            Initialize();
        }

        public BelradorCommand ClearAllCommand { get; private set; }

        public BelradorCommand ClearCommand { get; private set; }

        public BelradorCommand DisableToggleCommand { get; private set; }

        public BelradorCommand SetAsStartItemCommand { get; private set; }

        public BelradorCommand FillCommand { get; private set; }

        public override bool LoadDefaultFile()
        {
            var success = base.LoadDefaultFile();

            // When the default file fails to load, the backup is restored and the load is
            // repeated; _IsInitialLoadDone is set only once a load has worked.
            if (!success)
            {
                if (!_BackUpHelper.DoesBackUpExist) return false;
                if (!_BackUpHelper.Restore() || !base.LoadDefaultFile()) return false;
            }

            _IsInitialLoadDone = true;

            return success;
        }

        protected override void SetModelDefaultValues()
        {
            // A model that is already set is kept; only a missing one is replaced.
            if (Model == null)
                Model = new SequenceModel();
        }
       
        internal void ReInitializeCollection()
        {
            InitializeCollection();
        }

        internal void SaveSequence()
        {
            // Nothing is saved before LoadDefaultFile has loaded a file, either directly or from
            // the backup, so a pending or failed load cannot be overwritten.
            if (!_IsInitialLoadDone) return;

            // A save requested while another is still running is dropped. The catch below logs
            // every exception, so the flag is always cleared afterwards.
            if (_Working) return;
            _Working = true;
                     

            try
            {               
                _BackUpHelper.BackUp();
                SaveDefaultExecute(null);
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Paths.Current.Logs, ex);
            }

            _Working = false;
        }

        protected override SequenceItem BlankItemModel()
        {
            // New blank rows start as Pending.
            return new SequenceItem { Status = SequenceStatus.Pending };
        }

        /// <summary>
        /// New builds a fresh table from the channel layout in the configuration.
        /// </summary>
        protected override void NewExecute(object arg)
        {
            InitializeCollection();
        }

        /// <summary>
        /// Fill-and-increment: a paste of the first copied row whose start time is put off by one
        /// sample duration per row already filled, e.g. 09:00 and 60 minutes give 10:00, 11:00, ...
        /// </summary>
        protected override void IncrementItem(SequenceItem item, int count)
        {
            PasteItem(item);
            // A row with no start time keeps none, because ?. skips AddMinutes on null.
            item.StartTime = item.StartTime?.AddMinutes(item.DurationMinutes * (count + 1));
        }

        /// <summary>
        /// Paste gives a blank row the entries of the first copied row; its channel, position and
        /// state stay its own.
        /// </summary>
        protected override void PasteItem(SequenceItem item)
        {
            var source = CachedItems.First();
            item.Name = source.Name;
            item.Notes = source.Notes;
            item.CanisterId = source.CanisterId;
            item.DurationMinutes = source.DurationMinutes;
            item.StartTime = source.StartTime;
            item.IsAutoSampleRun = source.IsAutoSampleRun;
        }

        /// <summary>
        /// Rows reset by the base commands are cleared the way CLEAR clears them.
        /// </summary>
        protected override void ResetItem(SequenceItem item)
        {
            item.Clear(_Configuration.KeepCanisterIdOnSequenceItemClear);
        }

        /// <summary>
        /// These base hooks, like the two at the end of the class, are left empty, so item,
        /// collection and model changes cause no extra work here.
        /// </summary>
        protected override void OnCollectionItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }      

        private bool CanSelectedItemCommandExecute()
        {
            // Returns true only for a non-null, non-empty selection; Clear, Fill and Disable
            // toggle all share this check.
            if (SelectedItems == null) return false;
            if (SelectedItems.Any()) return true;
            return false;
        }

        private void ClearAllExecute(object arg)
        {
            // Clear All skips rows whose CanClear is false and has no force option.
            foreach (var item in Collection)
            {
                if (item.CanClear())
                    item.Clear(_Configuration.KeepCanisterIdOnSequenceItemClear);
            }
        }

        private bool ClearCanExecute(object o)
        {
            return CanSelectedItemCommandExecute();
        }

        private void ClearExecute(object arg)
        {
            if (!SelectedItems.Any()) return;

            var forceClear = false;

            // The argument "FORCE", in any letter case, clears every selected row even when
            // CanClear refuses; a null or any other argument clears only the rows that allow it.
            if (arg != null && arg.ToString().ToUpper() == "FORCE")
                forceClear = true;

            foreach (var item in SelectedItems)
            {
                if (forceClear)
                    item.Clear(_Configuration.KeepCanisterIdOnSequenceItemClear);
                else if (item.CanClear())
                    item.Clear(_Configuration.KeepCanisterIdOnSequenceItemClear);
            }
        }     

        private bool FillCanExecute(object o)
        {
            return CanSelectedItemCommandExecute();
        }

        private bool DisableToggleCanExecute(object o)
        {
            return CanSelectedItemCommandExecute();
        }     

        private void FillExecute(object o)
        {
            if (!SelectedItems.Any()) return;
            // Fill is given a shallow clone of the configuration rather than the live object.
            this.FillSequenceItems(_Configuration.ShallowCloneOfUnderLyingModel());
        }

       /// <summary>
       /// Set when the selection goes from empty to non-empty and kept while more rows are added;
       /// cleared when the selection empties.
       /// </summary>
       internal SequenceItem FirstItemSelected { get; private set; }
       
        private void Initialize()
        {
            DefaultExtension = "1900V1.Sequence";
            DefaultSelectedExportFormat = "1900V1.Sequence";
            DefaultFolder = Paths.Current.Sequences;

            _BackUpHelper = new BackUpFileHelper(DefaultFilePath);

            Model = new SequenceModel();

            InitializeCollection();

            FillCommand = new BelradorCommand(FillExecute, FillCanExecute);           
            ClearCommand = new BelradorCommand(ClearExecute, ClearCanExecute);
            ClearAllCommand = new BelradorCommand(ClearAllExecute);
            DisableToggleCommand = new BelradorCommand(DisableToggleExecute, DisableToggleCanExecute);
            SetAsStartItemCommand = new BelradorCommand(SetAsStartItemCommandExecute, SetAsStartItemCanExecute);

            if (SelectedItems != null)
                SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        private bool SetAsStartItemCanExecute(object arg)
        {
            // Set as start item needs exactly one selected row.
            if (SelectedItems.Count() == 1) return true;
            return false;
        }

        private void SetAsStartItemCommandExecute(object obj)
        {
            if (SelectedItems.Count() == 1)
                this.SetSequenceItemAsStartItem(SelectedItems.First());
        }

        private void DisableToggleExecute(object obj)
        {
            if (!SelectedItems.Any()) return;
            if (obj == null) return;

            bool value;
            // The argument must parse as a bool, such as "True" or "false". True disables only
            // rows that CanBeDisabled, false re-enables every selected row, and null or other text
            // does nothing.
            if (!bool.TryParse(obj.ToString(), out value)) return;

            foreach (var item in SelectedItems)
            {
                if (value && item.CanBeDisabled())
                    item.SetDisabledState();
                else if (!value)
                    item.RemoveDisabledState();
            }
        }      

        private void InitializeCollection()
        {
            Collection.InitializeItems(_Configuration);
        }

        private void InitializeDesignTimeValues()
        {
            Model = new SequenceModel();

            var configuration = ConfigurationFactory.CreateDefault();
            configuration.Channel1Configuration.NumberOfPositions = Infrastructure.Enums.NumberOfPositions.Eight;    // For design time, we want to see all columns. Use eight positions.
            Collection.InitializeItems(configuration);

            // The design table needs at least two rows: the first is shown as sampling and the
            // second as disabled.
            Collection[0].ChannelStatus = Infrastructure.Enums.ChannelStatus.Sampling;
            Collection[1].IsEnabled = false;
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // All four selection-based commands are re-queried on every selection change.
            ClearCommand.RaiseCanExecuteChanged();
            FillCommand.RaiseCanExecuteChanged();
            DisableToggleCommand.RaiseCanExecuteChanged();
            SetAsStartItemCommand.RaiseCanExecuteChanged();

            if (SelectedItems.Any() == false)
            {
                FirstItemSelected = null;
                return;
            }

            if (FirstItemSelected == null)
                FirstItemSelected = SelectedItems.First(); 
        }      

        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

        }     

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }
    }
}

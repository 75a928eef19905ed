/*
 * Drives the leak check sequence grid. It builds the model's rows from the configuration, keeps
 * SelectedItems in step with each row's IsSelected flag, and exposes select, deselect, clear and
 * fill commands whose enablement follows the selection. Row property changes arrive through the
 * base class in OnCollectionItemPropertyChanged, which adds the row to SelectedItems or removes
 * it. That list's CollectionChanged then refreshes the Fill and Clear commands and IsSelected.
 * GetFirstQueuedLeakCheckItem and ItemsToComplete answer per-channel questions about rows still in
 * Queue status. Initialize has to run before any command or selection handler is used, and it is
 * skipped in the designer.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;
using Belrador.MVVM.Commands;
using Belrador.MVVM.Collections;
using Norlanex.Infrastructure.Directories;
using Belrador.Common.Modules.Sequence.ViewModels;
using Belrador.Common;
using Belrador.Common.Modules.Sequence.Enums;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.LeakCheck.Models;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using System.Windows;

namespace Norlanex.Modules.LeakCheck.ViewModels
{
    public class LeakCheckViewModel : SequenceViewModelBase<LeakCheckModel, LeakCheckCollection, LeakCheckItem>
    {
        #region Constructors

        internal LeakCheckViewModel(IConfiguration configuration)
        {
            // In the WPF designer the constructor stops here, so the model, rows and commands stay
            // unset and no selection handler is attached.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return;
            }

            Initialize(configuration);
        }

        #endregion

        #region Properties

        public BelradorCommand LeakCheckClearCommand { get; private set; }

        public BelradorCommand LeakCheckDeSelectAllCommand { get; private set; }

        public BelradorCommand LeakCheckFillCommand { get; private set; }

        public BelradorCommand LeakCheckSelectAllCommand { get; set; }

        /// <summary>
        /// True while any row is selected; raised on every selection change.
        /// </summary>
        public bool IsSelected => SelectedItems != null && SelectedItems.Any();

        #endregion

        #region Methods

        /// <summary>
        /// Returns the first row, in collection order, that is on the given channel and has status
        /// Queue, or null when that channel has no queued row.
        /// </summary>
        internal LeakCheckItem GetFirstQueuedLeakCheckItem(Channel channel)
        {
            return base.Collection.Where(lk => lk.Channel == channel && lk.Status == SequenceStatus.Queue).FirstOrDefault();
        }

        internal int ItemsToComplete(Channel channel)
        {
            // Only Queue rows on the channel are counted, so a channel with three rows of which
            // one is queued gives 1.
            int result = base.Collection.Count(i => i.Channel == channel && i.Status == SequenceStatus.Queue);

            return result;
        }

        /// <summary>
        /// New rows start as Untested, not queued, so neither GetFirstQueuedLeakCheckItem nor
        /// ItemsToComplete picks them up.
        /// </summary>
        protected override LeakCheckItem BlankItemModel()
        {
            return new LeakCheckItem()
            {
                Status = SequenceStatus.Untested
            };
        }

        protected override void SetModelDefaultValues()
        {
            // An existing model is kept, and a new LeakCheckModel is created only when none is
            // set.
            if (base.Model == null)
            {
                base.Model = new LeakCheckModel();
            }
        }

        /// <summary>
        /// This override and OnModelPropertyChanged do nothing, so those base-class change
        /// notifications cause no action here.
        /// </summary>
        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// A row's IsSelected (the grid's select column, SelectAll, DeSelectAll, a reset) is
        /// mirrored into SelectedItems, which the commands and the leak check runs take.
        /// </summary>
        protected override void OnCollectionItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSelected changes raised by a LeakCheckItem are handled, and other properties
            // and other senders are ignored.
            if (e.PropertyName != nameof(LeakCheckItem.IsSelected) || !(sender is LeakCheckItem item))
            {
                return;
            }

            if (!item.IsSelected)
            {
                SelectedItems.Remove(item);
            }
            else if (!SelectedItems.Contains(item))
            {
                // The Contains check keeps a row from being listed twice in SelectedItems if it is
                // reported selected again.
                SelectedItems.Add(item);
            }
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void ResetItem(LeakCheckItem item)
        {
            item.Reset();
        }

        /// <summary>
        /// New puts every row back to its not-yet-run state.
        /// </summary>
        protected override void NewExecute(object arg)
        {
            // Resets run over a snapshot of the rows rather than over the live collection.
            Collection.ToList().ForEach(ResetItem);
        }

        /// <summary>
        /// A leak check row holds only its fixed channel and position and its results, so there is
        /// nothing to paste or increment into it.
        /// </summary>
        protected override void PasteItem(LeakCheckItem item)
        {
        }

        protected override void IncrementItem(LeakCheckItem item, int count)
        {
        }

        private bool ClearCanExecute(object o)
        {
            return base.SelectedItems.Any();
        }

        private void ClearExecute(object o)
        {
            // Each selected item goes back to its reset state through ResetItem. A reset deselects
            // the item, which takes it out of SelectedItems, so a copy is walked.
            if (base.SelectedItems.Any())
            {
                foreach (LeakCheckItem item in base.SelectedItems.ToList())
                {
                    ResetItem(item);
                }
            }
        }

        private bool DeSelectAllCanExecute(object o)
        {
            return true;
        }

        /// <summary>
        /// Always enabled, and clearing each row's flag empties SelectedItems row by row through
        /// OnCollectionItemPropertyChanged.
        /// </summary>
        private void DeSelectAllExecute(object o)
        {
            Collection.ToList().ForEach(item => item.IsSelected = false);
        }

        private bool FillCanExecute(object o)
        {
            // Fill is enabled only when at least two rows are selected, and with one or none it
            // stays disabled.
            return base.SelectedItems.Count > 1;
        }

        private void FillExecute(object o)
        {
            if (base.SelectedItems.Count > 1)
            {
                LeakCheckItem first = base.SelectedItems.First();
                int count = 0;

                foreach (LeakCheckItem item in base.SelectedItems)
                {
                    if (first.Guid == item.Guid) { continue; }

                    count++;
                }
            }
        }

        private void Initialize(IConfiguration configuration)
        {
            // The extension and the default export format share one value, and saved sequences
            // default to the current sequences folder.
            base.DefaultExtension = "1900V1.LeakCheck";
            base.DefaultSelectedExportFormat = "1900V1.LeakCheck";
            base.DefaultFolder = Paths.Current.Sequences;

            this.Model = new LeakCheckModel();
            this.Model.Collection.InitializeItems(configuration);

            LeakCheckFillCommand = new BelradorCommand(FillExecute, FillCanExecute, true);
            LeakCheckClearCommand = new BelradorCommand(ClearExecute, ClearCanExecute, true);
            LeakCheckSelectAllCommand = new BelradorCommand(SelectAllExecute, SelectAllCanExecute, true);
            LeakCheckDeSelectAllCommand = new BelradorCommand(DeSelectAllExecute, DeSelectAllCanExecute, true);

            // The handler is attached last because it calls RaiseCanExecuteChanged on the Fill and
            // Clear commands, which would be null if it fired before they were created.
            base.SelectedItems.CollectionChanged += this.SelectedItems_CollectionChanged;
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Fill needs more than one selected row and Clear at least one, so both are
            // re-evaluated on every change to SelectedItems.
            LeakCheckFillCommand.RaiseCanExecuteChanged();
            LeakCheckClearCommand.RaiseCanExecuteChanged();
            base.RaisePropertyChanged(nameof(this.IsSelected));
        }

        private bool SelectAllCanExecute(object o)
        {
            return true;
        }

        private void SelectAllExecute(object o)
        {
            // Always enabled, and setting every row's flag fills SelectedItems through
            // OnCollectionItemPropertyChanged without duplicates.
            Collection.ToList().ForEach(item => item.IsSelected = true);
        }

        #endregion
    }
}

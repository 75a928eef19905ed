/*
 * Base view model for an editable list of sequence items. It handles selection, a cut/copy/paste
 * cache, status changes, fill-and-increment and wrapping position arithmetic. Derived classes
 * supply blank items and the field-level paste and increment logic through the abstract and
 * virtual hooks. SelectedItems and CachedItems are the shared state: every clipboard, status and
 * fill routine reads SelectedItems, and paste and fill read CachedItems. Changes to either
 * collection refresh the enabled state of the commands that depend on them. Two flags choose
 * between the older and newer paste and fill routines and record whether the cache came from a
 * cut.
 */
using Belrador.Common.Modules.Sequence.Enums;
using Belrador.Common.Modules.Sequence.Models;
using Belrador.MVVM.Commands;
using Belrador.MVVM.Models.Base;
using Belrador.MVVM.ViewModels.Base;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Belrador.Common.Modules.Sequence.ViewModels
{
    public abstract partial class SequenceViewModelBase<TModel, TCollection, TItem> :
        CollectionViewModelBase<TModel, TCollection, TItem>,
        ISequenceViewModel<TItem>,
        ISequenceViewModelCommands
        where TModel : CollectionModelBase<TCollection, TItem>, new()
        where TCollection : CollectionBase<TItem>, new()
        where TItem : SequenceItemBase, new()
    {

        #region Fields

        /// <summary>
        /// Backing field for IsRunInProgress. Together with an item's Running status, it decides
        /// whether IsItemRunning treats that item as locked.
        /// </summary>
        private bool _IsRunInProgress;
        /// <summary>
        /// Chooses which paste and fill routines run: PasteNew and FillAndIncrementNew when true,
        /// Paste and FillAndIncrement when false.
        /// </summary>
        private bool _UseNewPasteAndIncrement;
        /// <summary>
        /// True when CachedItems holds items that CutExecute removed from the collection. PasteNew
        /// clears the cache only in that case, so copied items can be pasted again.
        /// FillAndIncrementNew refuses to run while it is set.
        /// </summary>
        private bool _CachedItemsAreCut;

        private bool _Disposed;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// At design time the method returns early, so the collections, the commands and the event
        /// subscriptions all stay null.
        /// </summary>
        public SequenceViewModelBase() : base()
        {

            if (IsDesignTime)
                return;

            SelectedItems = new ObservableCollection<TItem>();
            CachedItems = new ObservableCollection<TItem>();

            NewCommand = new BelradorCommand(NewExecute, NewCanExecute, true);
            CutCommand = new BelradorCommand(CutExecute, CutCanExecute, true);
            CopyCommand = new BelradorCommand(CopyExecute, CopyCanExecute, true);
            PasteCommand = new BelradorCommand(PasteExecute, PasteCanExecute, true);
            AppendCommand = new BelradorCommand(AppendExecute, AppendCanExecute, true);
            InsertCommand = new BelradorCommand(InsertExecute, InsertCanExecute, true);
            DeleteCommand = new BelradorCommand(DeleteExecute, DeleteCanExecute, true);
            StartEditCommand = new BelradorCommand(StartEditExecute, true);
            EndEditCommand = new BelradorCommand(EndEditExecute, true);
            AdvanceQueCommand = new BelradorCommand(AdvanceQueExecute, AdvanceQueCanExecute, true);
            AdvanceBlankCommand = new BelradorCommand(AdvanceBlankExecute, AdvanceBlankCanExecute, true);
            AdvanceRepeatCommand = new BelradorCommand(AdvanceRepeatExecute, AdvanceRepeatCanExecute, true);
            AdvanceSkippedCommand = new BelradorCommand(AdvanceSkippedExecute, AdvanceSkippedCanExecute, true);
            AdvanceCanceledCommand = new BelradorCommand(AdvanceCanceledExecute, AdvanceCanceledCanExecute, true);
            FillAndIncrementCommand = new BelradorCommand(FillAndIncrementExecute, FillAndIncrementCanExecute, true);

            // This call must come after both collections are created, because SubscribeToEvents
            // skips any collection that is still null.
            SubscribeToEvents();
        }

        #endregion Constructors

        #region Commands

        public BelradorCommand AdvanceBlankCommand { get; private set; }
        public BelradorCommand AdvanceCanceledCommand { get; private set; }
        public BelradorCommand AdvanceQueCommand { get; private set; }
        public BelradorCommand AdvanceRepeatCommand { get; private set; }
        public BelradorCommand AdvanceSkippedCommand { get; private set; }
        public BelradorCommand AppendCommand { get; private set; }
        public BelradorCommand CopyCommand { get; private set; }
        public BelradorCommand CutCommand { get; private set; }
        public BelradorCommand DeleteCommand { get; private set; }
        public BelradorCommand FillAndIncrementCommand { get; private set; }
        public BelradorCommand InsertCommand { get; private set; }
        public BelradorCommand NewCommand { get; private set; }
        public BelradorCommand PasteCommand { get; private set; }
        public BelradorCommand StartEditCommand { get; private set; }
        public BelradorCommand EndEditCommand { get; private set; }

        public ObservableCollection<TItem> SelectedItems { get; private set; }
      
        protected ObservableCollection<TItem> CachedItems { get; private set; }

        protected void EnableNewPasteAndIncrement()
        {
            _UseNewPasteAndIncrement = true;
        }

        public event EventHandler<bool> RunInProgressChanged;

        private void RaiseRunInProgressChanged(bool value)
        {
            this.RunInProgressChanged?.Invoke(this, value);
        }

        protected void DisableNewPasteAndIncrement()
        {
            _UseNewPasteAndIncrement = false;
        }

        /// <summary>
        /// Returns the first item in collection order whose status is Queue or Repeat. If there is
        /// none, it returns a fresh item from BlankItemModel that has not been added to the
        /// collection.
        /// </summary>
        public virtual TItem GetFirstQueuedOrRepeatItem()
        {
            if (!GetHasQueuedOrRepeatItems())
            {
                return BlankItemModel();
            }

            var result = this.Model.Collection.FirstOrDefault((x) =>
                x.Status == SequenceStatus.Queue ||
                x.Status == SequenceStatus.Repeat);

            if (result != null)
            {
                return result;
            }

            return BlankItemModel();
        }

        /// <summary>
        /// The setter acts only when the value actually changes. It then refreshes New's enabled
        /// state, disables Load while a run is active and re-enables it afterwards, and raises
        /// RunInProgressChanged with the new value.
        /// </summary>
        public bool IsRunInProgress
        {
            get => _IsRunInProgress;
            set
            {
                if (this.SetProperty(ref _IsRunInProgress, value, nameof(IsRunInProgress)))
                {
                    NewCommand.RaiseCanExecuteChanged();

                    if (value)
                        LoadCommand.Disable();
                    else
                        LoadCommand.Enable();

                    RaiseRunInProgressChanged(value);
                }
            }
        }

        System.Collections.Generic.IEnumerable<TItem> ISequenceViewModel<TItem>.Collection => Collection;

        #endregion Commands

        #region Virtuals/Abstracts
        
        /// <summary>
        /// Builds the item that Append, Insert and GetFirstQueuedOrRepeatItem add or return when no
        /// item is given.
        /// </summary>
        protected abstract TItem BlankItemModel();

        /// <summary>
        /// Used by the older fill routine; count is the zero-based position of the blank target
        /// among the items filled so far.
        /// </summary>
        protected abstract void IncrementItem(TItem item, int count);

        protected abstract void NewExecute(object arg);

        protected abstract void PasteItem(TItem item);

        protected abstract void ResetItem(TItem item);

        #endregion Virtuals/Abstracts

        #region Commands Execute/CanExecute

        public bool AdvanceBlankCanExecute(object arg) => true;

        public bool AdvanceCanceledCanExecute(object arg) => true;

        public bool AdvanceQueCanExecute(object arg) => true;

        public bool AdvanceRepeatCanExecute(object arg) => true;

        public bool AdvanceSkippedCanExecute(object arg) => true;

        public bool CopyCanExecute(object arg) => true;

        /// <summary>
        /// Cut is allowed only when something is selected and no selected item is running. While no
        /// run is in progress, Running items do not block it.
        /// </summary>
        public bool CutCanExecute(object arg)
        {

            if (!SelectedItems.Any())
                return false;

            foreach (var item in SelectedItems)
            {
                if (IsItemRunning(item))
                    return false;
            }

            return true;
        }

        public bool DeleteCanExecute(object arg)
        {
            if (!SelectedItems.Any())
                return false;

            foreach (var item in SelectedItems)
            {
                if (IsItemRunning(item))
                    return false;
            }

            return true;
        }

        private bool AppendCanExecute(object arg) => true;

        private bool InsertCanExecute(object arg)
        {

            if (!SelectedItems.Any())
                return false;

            foreach (var item in SelectedItems)
            {
                if (IsItemRunning(item))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Hook for the newer fill routine. It copies from copyFrom into copyTo with a zero-based
        /// offset, and the base version does nothing.
        /// </summary>
        protected virtual void IncrementItemNew(TItem copyFrom, TItem copyTo, int count)
        {
        }

        /// <summary>
        /// Hook for the newer paste routine. The base version does nothing, so PasteNew has no
        /// effect on item fields unless a derived class overrides it.
        /// </summary>
        protected virtual void PasteItemNew(TItem copyFrom, TItem copyTo)
        {
        }

        public virtual bool PasteCanExecute(object arg) => CachedItems.Any();

        protected virtual bool FillAndIncrementCanExecute(object arg) => CachedItems.Any();

        protected virtual bool NewCanExecute(object arg) => !IsRunInProgress;

        /// <summary>
        /// Resets each selected item that is not running: times and error are cleared, status
        /// becomes Blank, and the item is re-enabled.
        /// </summary>
        private void AdvanceBlankExecute(object arg)
        {

            foreach (var item in SelectedItems)
            {
                if (!IsItemRunning(item))
                {
                    ResetItemAndStatus(item, SequenceStatus.Blank);
                }
            }
        }

        /// <summary>
        /// Unlike the Blank and Queue actions, this one does not check for running items. It
        /// changes the status of every non-blank selected item and leaves times and error as they
        /// are.
        /// </summary>
        private void AdvanceCanceledExecute(object arg)
        {

            foreach (var item in SelectedItems)
            {
                if (item.Status == SequenceStatus.Blank)
                    continue;

                item.Status = SequenceStatus.Canceled;
                item.IsEnabled = true;
            }
        }

        private void AdvanceQueExecute(object arg)
        {

            foreach (var item in SelectedItems)
            {
                if (!IsItemRunning(item))
                {
                    ResetItemAndStatus(item, SequenceStatus.Queue);
                }
            }
        }

        private void AdvanceRepeatExecute(object arg)
        {

            foreach (var item in SelectedItems)
            {

                if (item.Status == SequenceStatus.Blank)
                    continue;

                item.Status = SequenceStatus.Repeat;
                item.IsEnabled = true;
            }
        }

        private void AdvanceSkippedExecute(object arg)
        {

            foreach (var item in SelectedItems)
            {

                if (item.Status == SequenceStatus.Blank)
                    continue;

                item.Status = SequenceStatus.Skipped;
                item.IsEnabled = true;
            }
        }

        /// <summary>
        /// Appends the item passed as the command argument when it is a TItem; any other argument,
        /// including null, appends a new blank item.
        /// </summary>
        private void AppendExecute(object arg)
        {

            if (arg is TItem item)
            {
                this.Model.Collection.Add(item);
                return;
            }

            TItem blankItem = BlankItemModel();

            this.Model.Collection.Add(blankItem);
        }

        /// <summary>
        /// The cache holds the same item instances as the selection. A later copy or cut replaces
        /// the cache rather than adding to it.
        /// </summary>
        private void CopyExecute(object arg)
        {
            CachedItems.Clear();
            _CachedItemsAreCut = false;

            // Iterates a snapshot of the selection, so the loop stays valid if SelectedItems
            // changes while it runs.
            foreach (var item in new List<TItem>(SelectedItems))
            {
                CachedItems.Add(item);
            }
        }

        /// <summary>
        /// Running items are left in place and kept out of the cache. The cut flag is set only when
        /// at least one item was actually removed.
        /// </summary>
        private void CutExecute(object arg)
        {
            CachedItems.Clear();

            foreach (var item in new List<TItem>(SelectedItems))
            {
                if (!IsItemRunning(item))
                {
                    CachedItems.Add(item);
                    this.Model.Collection.Remove(item);
                }
            }

            if (CachedItems.Any())
            {
                _CachedItemsAreCut = true;
            }
        }

        /// <summary>
        /// Removes selected items whose status is Blank or Queue. Items with any other status stay
        /// in the collection even when selected.
        /// </summary>
        private void DeleteExecute(object arg)
        {

            foreach (var item in new List<TItem>(SelectedItems))
            {

                foreach (var viewModel in this.Model.Collection)
                {

                    if (item.Status == SequenceStatus.Blank || item.Status == SequenceStatus.Queue)
                    {

                        // Items are matched by the text form of their Guid. The break leaves the
                        // inner loop straight after a removal, so enumeration does not continue
                        // over the changed collection.
                        if (item.Guid.ToString() == viewModel.Guid.ToString())
                        {
                            this.Model.Collection.Remove(viewModel);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Start and End edit toggle the four clipboard-related commands, so cut, copy, paste and
        /// fill are unavailable while an item is being edited.
        /// </summary>
        private void StartEditExecute(object arg)
        {
            CutCommand.Disable();
            CopyCommand.Disable();
            PasteCommand.Disable();
            FillAndIncrementCommand.Disable();
        }

        private void EndEditExecute(object arg)
        {
            CutCommand.Enable();
            CopyCommand.Enable();
            PasteCommand.Enable();
            FillAndIncrementCommand.Enable();
        }

        /// <summary>
        /// Older fill routine. It skips the item whose Guid equals the first cached item and fills
        /// only Blank items, numbering them in selection order. For selection [source, Blank B,
        /// Queued C, Blank D], B gets 0 and D gets 1. The cache is cleared afterwards.
        /// </summary>
        private void FillAndIncrement()
        {

            int incrementTarget = 0;

            foreach (var item in SelectedItems)
            {

                if (CachedItems[0].Guid == item.Guid)
                    continue;

                if (item.Status == SequenceStatus.Blank)
                {
                    IncrementItem(item, incrementTarget);
                    incrementTarget++;
                }
            }

            CachedItems.Clear();
        }

        private void FillAndIncrementExecute(object arg)
        {

            if (_UseNewPasteAndIncrement)
            {
                FillAndIncrementNew();
                return;
            }

            FillAndIncrement();
        }

        /// <summary>
        /// Newer fill routine. The source is the cached item that sits lowest in the collection.
        /// Targets are the scrubbed selection sorted by collection position, and each target gets
        /// its zero-based index as the count. For three targets, the counts are 0, 1 and 2.
        /// </summary>
        private void FillAndIncrementNew()
        {
            if (_CachedItemsAreCut)
            {
                //Cannot do a paste and increment if items were cut from the list
                return;
            }

            if (!CachedItems.Any())
            {
                return;
            }

            if (!SelectedItems.Any())
            {
                return;
            }

            var selectedItems = ScrubSelectedItems();
            if (selectedItems == null || !selectedItems.Any())
            {
                return;
            }

            var copyFromItem = IndexCachedItems().Last();
            var selectedItemsCount = selectedItems.Count();

            var itemsToFill = IndexAndOrderItems(selectedItems);
            for (int i = 0; i < selectedItemsCount; i++)
            {
                IncrementItemNew(copyFromItem, itemsToFill[i], i);
            }

            CachedItems.Clear();
            _CachedItemsAreCut = false;
        }

        /// <summary>
        /// Inserts a new blank item directly before the first selected item. It does nothing when
        /// that item is running, is Blank or is no longer found in the collection.
        /// </summary>
        private void InsertExecute(object arg)
        {

            if (!SelectedItems.Any())
                return;

            if (IsItemRunning(SelectedItems[0]))
                return;

            if (SelectedItems[0].Status == SequenceStatus.Blank)
                return;

            int index = this.Model.Collection.ToList().FindIndex((x) => x.Guid == SelectedItems[0].Guid);

            if (index == -1)
                return;

            this.Model.Collection.Insert(index, BlankItemModel());
        }

        /// <summary>
        /// Older paste routine. It hands each selected Blank item to PasteItem, then always empties
        /// the cache, whether the cache came from a copy or a cut.
        /// </summary>
        private void Paste()
        {

            foreach (var viewItem in SelectedItems)
            {

                if (viewItem.Status == SequenceStatus.Blank)
                {
                    PasteItem(viewItem);
                }
            }

            CachedItems.Clear();
            _CachedItemsAreCut = false;
        }

        private void PasteExecute(object arg)
        {
            if (_UseNewPasteAndIncrement)
            {
                PasteNew();
                return;
            }

            Paste();
        }

        /// <summary>
        /// Returns the selected items that are not themselves in the cache and whose status is
        /// Blank or Queue. These are the only rows the newer paste and fill routines write to.
        /// </summary>
        private List<TItem> ScrubSelectedItems()
        {
            if (!SelectedItems.Any())
            {
                return new List<TItem>();
            }

            var exceptCollection = SelectedItems.Except(CachedItems);
            if (exceptCollection == null)
            {
                return null;
            }

            var newCollection = exceptCollection.Where((q) => q.Status == SequenceStatus.Blank || q.Status == SequenceStatus.Queue);
            if (newCollection == null)
            {
                return null;
            }

            var selectedItemList = newCollection.ToList();
            return selectedItemList;
        }

        /// <summary>
        /// Same test as ScrubSelectedItems, but for a single row. PasteNew uses it while walking
        /// forward through the collection.
        /// </summary>
        private bool IsPasteTarget(TItem item)
        {
            return !CachedItems.Contains(item) &&
                (item.Status == SequenceStatus.Blank || item.Status == SequenceStatus.Queue);
        }

        private List<TItem> IndexCachedItems()
        {
            return IndexAndOrderItems(CachedItems);
        }

        /// <summary>
        /// Sorts items by their position in Collection. An item that is not in Collection gets
        /// index -1 and sorts ahead of the rest. LINQ orderby is stable, so equal indexes keep
        /// their input order.
        /// </summary>
        private List<TItem> IndexAndOrderItems(IEnumerable<TItem> itemsToIndex)
        {
            if (itemsToIndex == null || !itemsToIndex.Any())
            {
                return new List<TItem>();
            }

            var indexedItems = from q in itemsToIndex
                               let index = Collection.IndexOf(q)
                               select (index: index, item: q);

            var orderedItems = from q in indexedItems
                               orderby q.index
                               select q.item;

            return orderedItems.ToList();
        }

        /// <summary>
        /// Newer paste routine. It pastes cached items, in collection order, onto the scrubbed
        /// selection, and the counts of cached items and targets decide the mode.
        /// </summary>
        private void PasteNew()
        {

            if (!CachedItems.Any())
            {
                return;
            }

            if (!SelectedItems.Any())
            {
                return;
            }

            var selectedItems = ScrubSelectedItems();
            if (selectedItems == null || !selectedItems.Any())
            {
                return;
            }

            var cachedItems = IndexCachedItems();
            var selectedItemsCount = selectedItems.Count();
            var cachedItemsCount = CachedItems.Count;
            var targetedPasteCount = selectedItemsCount;
            bool pasteOnlyFirstSelection = false;
            bool pasteRepeatedLastCachedItem = false;

            // There are four cases. With one cached item and several targets, that item is
            // repeated onto every target. With more targets than cached items, the first N targets
            // are paired with the N cached items, so 3 cached items and 5 targets fill 3 rows.
            // With more cached items than targets and several targets, pairing stops at the target
            // count. With one target and several cached items, the paste spills forward from the
            // target.
            if (selectedItemsCount > cachedItemsCount)
            {
                if (cachedItemsCount == 1)
                {
                    pasteRepeatedLastCachedItem = true;
                }
                else
                {
                    targetedPasteCount = cachedItemsCount;
                }
            }
            else if (cachedItemsCount > selectedItemsCount)
            {
                if (selectedItemsCount > 1)
                {
                    targetedPasteCount = selectedItemsCount;
                }
                else
                {
                    pasteOnlyFirstSelection = true;
                }
            }

            // Spill mode starts at the single target and walks down the collection. It pastes each
            // cached item into the next row that is a paste target, skipping other rows. Once past
            // the last row, it appends a new TItem for each remaining item. For example, with 5
            // rows, the target at index 3 and 3 cached items, rows 3 and 4 are filled if they
            // qualify, and a sixth row is appended for the third item.
            if (pasteOnlyFirstSelection)
            {
                var firstSelectedItem = selectedItems.FirstOrDefault();
                // Despite its name, this is the last item, and its index marks the current end of
                // the collection for the walk.
                var firstCollectionItem = base.Collection.Last();

                var firstCollectionIndex = base.Collection.IndexOf(firstCollectionItem);
                var firstSelectedIndex = base.Collection.IndexOf(firstSelectedItem);

                var extendedList = false;
                foreach (var item in cachedItems)
                {
                    // Existing rows that are not valid paste targets are passed over.
                    while (firstSelectedIndex <= firstCollectionIndex && !IsPasteTarget(Collection[firstSelectedIndex]))
                    {
                        firstSelectedIndex++;
                    }

                    if (firstSelectedIndex > firstCollectionIndex)
                    {
                        extendedList = true;
                    }

                    if (extendedList == true)
                    {
                        // Rows added here come from new TItem() rather than BlankItemModel. The
                        // end index moves with each added row, so the new row is the one pasted
                        // into.
                        base.Collection.Add(new TItem());
                        firstCollectionIndex++;
                    }

                    var newTarget = Collection[firstSelectedIndex];
                    PasteItemNew(item, newTarget);
                    firstSelectedIndex++;

                    if (firstSelectedIndex > firstCollectionIndex)
                    {
                        extendedList = true;
                    }
                }
            }
            else if (pasteRepeatedLastCachedItem)
            {
                var firstCachedItem = cachedItems.FirstOrDefault();
                var newTargets = IndexAndOrderItems(selectedItems);

                foreach (var item in newTargets)
                {
                    PasteItemNew(firstCachedItem, item);
                }
            }
            else
            {
                // The first list holds cached items in collection order and the second holds
                // targets in collection order. Both are cut to the same count, so index i pairs
                // the i-th source with the i-th target.
                var selectedListStopAt = cachedItems.Take(targetedPasteCount).ToList();
                var cacheListStopAt = IndexAndOrderItems(selectedItems).Take(targetedPasteCount).ToList();

                for (int i = 0; i < targetedPasteCount; i++)
                {

                    PasteItemNew(selectedListStopAt[i], cacheListStopAt[i]);
                }
            }

            // After a cut, the cache is emptied so the moved items are pasted only once. A copied
            // cache is kept for further pastes.
            if (_CachedItemsAreCut)
            {
                CachedItems.Clear();
                _CachedItemsAreCut = false;
            }

        }

        /// <summary>
        /// An item counts as running only while a run is in progress; outside a run, a Running
        /// status is ignored here.
        /// </summary>
        private bool IsItemRunning(TItem item)
        {
            return IsRunInProgress && item.Status == SequenceStatus.Running;
        }

        /// <summary>
        /// Clears timing and error data, sets the status, re-enables the item, and then lets the
        /// derived class clear its own fields through ResetItem.
        /// </summary>
        private void ResetItemAndStatus(TItem item, SequenceStatus status)
        {

            item.StartTime = null;
            item.EndTime = null;
            item.Error = string.Empty;
            item.Status = status;
            item.IsEnabled = true;

            ResetItem(item);
        }

        #endregion Commands Execute/CanExecute

        #region Sequencing Stuff

        protected string DetermineNextPosition(int count, byte initialPosition, int lastValidPosition)
        {
            return DetermineNextPosition(count, (int)initialPosition, lastValidPosition);
        }

        /// <summary>
        /// Text that does not parse as an int gives an empty string instead of a position.
        /// </summary>
        protected string DetermineNextPosition(int count, string initialPosition, int lastValidPosition)
        {

            if (int.TryParse(initialPosition, out int result))
            {
                return DetermineNextPosition(count, result, lastValidPosition);
            }

            return string.Empty;
        }

        /// <summary>
        /// Wraps to a 1-based position: ((initial + count) mod last) + 1. With initial 3, count 2
        /// and last 4, (5 mod 4) + 1 gives "2". A last position of zero throws
        /// DivideByZeroException.
        /// </summary>
        protected string DetermineNextPosition(int count, int initialPosition, int lastValidPosition)
        {
            var result = ((initialPosition + count) % lastValidPosition) + 1;
            return result.ToString();
        }

        /// <summary>
        /// Same formula as the string version. Convert.ToByte throws OverflowException if the
        /// result is above 255 or below 0.
        /// </summary>
        protected byte DetermineNextPositionAsByte(int count, int initialPosition, int lastValidPosition)
        {
            return Convert.ToByte(((initialPosition + count) % lastValidPosition) + 1);
        }

        protected byte DetermineNextPositionAsByte(int count, byte initialPosition, int lastValidPosition)
        {
            return Convert.ToByte(((initialPosition + count) % lastValidPosition) + 1);
        }

        #endregion Sequencing Stuff

        #region Events Subscribe/Unsubscribe

        #region Event Handlers

        /// <summary>
        /// Paste and fill are enabled only while the cache has items, so any change to the cache
        /// re-evaluates them.
        /// </summary>
        private void CachedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FillAndIncrementCommand.RaiseCanExecuteChanged();
            PasteCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Insert, Delete and Cut depend on the selection, so every selection change re-evaluates
        /// them. Paste does not, and its enabled state is driven by the cache alone.
        /// </summary>
        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InsertCommand.RaiseCanExecuteChanged();
            DeleteCommand.RaiseCanExecuteChanged();
            CutCommand.RaiseCanExecuteChanged();
        }

        #endregion Event Handlers

        private void SubscribeToEvents()
        {
            if (SelectedItems != null)
                SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;

            if (CachedItems != null)
                CachedItems.CollectionChanged += CachedItems_CollectionChanged;
        }

        private void UnsubscribeFromEvents()
        {
            if (SelectedItems != null)
                SelectedItems.CollectionChanged -= SelectedItems_CollectionChanged;

            if (CachedItems != null)
                CachedItems.CollectionChanged -= CachedItems_CollectionChanged;
        }

        #endregion Events Subscribe/Unsubscribe

        #region IDisposable

        /// <summary>
        /// Unsubscribes only on the first call with disposing true. The base Dispose is called on
        /// every call, including repeated ones.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (!_Disposed)
            {

                if (disposing)
                {
                    UnsubscribeFromEvents();
                }

                _Disposed = true;
            }

            base.Dispose(disposing);

        }

        #endregion IDisposable
    }
}

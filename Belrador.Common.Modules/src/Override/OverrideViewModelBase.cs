/*
 * View model that keeps an OverrideCollection model in line with a fixed OverrideMapBase and shows
 * its items in up to three filtered columns. Setting Model scrubs a new collection against the map
 * (duplicates collapsed, entries unknown to the map dropped, missing map entries added), moves
 * PropertyChanged handlers from the old items to the new ones, and refills the shared _Collection
 * in Index order, which all three CollectionViewSources filter by LayoutLocation. LoadDefaultFile
 * loads the default file, or saves a new one built from the map's values when loading fails or
 * yields nothing. Lookups by name, board number or port search top-level items first, then their
 * children, and fall back to OverrideItem.BlankOverrideItem.
 */
using Belrador.Ftdi;
using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Data;

namespace Belrador.Common.Modules.Override
{
    public abstract class OverrideViewModelBase : IOViewModelBase<OverrideCollection>
    {
        private readonly OverrideMapBase _Map;
        /// <summary>
        /// Single backing list for all three column views; it is cleared and refilled on each Model
        /// change rather than replaced, so the views keep their Source.
        /// </summary>
        private readonly ObservableCollection<OverrideItem> _Collection = new ObservableCollection<OverrideItem>();

        private CollectionViewSource _Column1CollectionViewSource;
        private CollectionViewSource _Column2CollectionViewSource;
        private CollectionViewSource _Column3CollectionViewSource;

        private OverrideCollection _Model;

        /// <summary>
        /// Any exception from Process.Start is swallowed, so executing the command does not raise
        /// to its caller.
        /// </summary>
        public BelradorCommand DeviceManagerCommand { get; } = new BelradorCommand(obj =>
                {
                    try
                    {
                        // We are using .msc vs windows key "x" combo which will use .mmc
                        System.Diagnostics.Process.Start("devmgmt.msc");
                    }
                    catch (Exception) { }
                });

        public OverrideViewModelBase(OverrideMapBase map)
        {
            // A non-empty map is required here; ScrubCollection and SaveNewDefaultFile derive
            // every model's items from its values.
            if (map == null || !map.Any())
            {
                throw new ArgumentException("map cannot be null or empty");
            }

            _Map = map;
            // The abstract override runs here, before any derived constructor body, so it can rely
            // only on state set by field initialisers.
            SetFileExtensionAndFolderPath();
            CreateCollectionViews();
        }

        /// <summary>
        /// This constructor will set the <see cref="DefaultFolder"/>, <see cref="DefaultExtension"/> 
        /// and <see cref="DefaultSelectedExportFormat"/> in the form of entered parameters <paramref name="directory"/> and <paramref name="fileExtension"/>.
        /// </summary>
        /// <param name="directory">This directory should be in the form of a folder path such as @"Belrador\InterfacePanel\OverrideConfig".<para />
        /// <paramref name="fileExtension"/> should be in the form of a file extension such as "joo"
        /// </param>
        /// <param name="fileExtension"></param>
        public OverrideViewModelBase(OverrideMapBase map, string directory, string fileExtension)
        {
            if (map == null || !map.Any())
            {
                throw new ArgumentException("map cannot be null or empty");
            }

            _Map = map;
            // Unlike the other constructor, no abstract hook runs; the private overload sets the
            // folder and extension directly.
            SetFileExtensionAndFolderPath(directory, fileExtension);
            CreateCollectionViews();
        }

        public ICollectionView Column1CollectionView => _Column1CollectionViewSource?.View;

        public ICollectionView Column2CollectionView => _Column2CollectionViewSource?.View;

        public ICollectionView Column3CollectionView => _Column3CollectionViewSource?.View;

        public bool IsColumn2Visible => OverrideLayout != OverrideLayout.SingleColumn;

        public bool IsColumn3Visible => OverrideLayout == OverrideLayout.TripleColumn;

        public OverrideLayout OverrideLayout => _Map.OverrideLayout;

        /// <summary>
        /// This method will return the ObservableCollection of all <see cref="OverrideItem"/>s.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<OverrideItem> GetAll()
        {
            // Returns null, not an empty sequence, when no model is set.
            return Model?.OverrideItems?.AsEnumerable();
        }

        protected override OverrideCollection Model
        {
            get => _Model;
            set
            {
                // Setting null while already null is a no-op; setting the same instance again
                // skips scrubbing but still unsubscribes, clears and reloads.
                if (value == null && _Model == null) { return; }

                // If the given collection isn't null or the same as the current model
                if (value != null && value != _Model)
                {
                    // Removes duplicate IDs, adds missing IDs, using enum
                    ScrubCollection(value);
                }

                // Old items are unsubscribed before the swap so their later edits no longer mark
                // this view model as needing a save.
                if (_Model != null)
                {
                    UnsubscribeFromOverrideItemPropertyChanged(_Model.OverrideItems);
                    UnloadObservableCollection();
                }

                _Model = value;

                if (_Model != null)
                {
                    SubscribeToOverrideItemPropertyChanged(_Model.OverrideItems);
                    // No sort is set on the column views, so this Index order is the order each
                    // column shows.
                    var overrideItemsOrdered = _Model.OverrideItems
                        .OrderBy(q => q.Index);

                    LoadObservableCollection(overrideItemsOrdered);
                }
            }
        }

        /// <summary>
        /// Gets a the value matching the <paramref name="deviceName"/> or the <paramref name="deviceName"/> of any children of 
        /// the <see cref="OverrideItem"/> that recursively matches
        /// </summary>
        /// <param name="deviceName">Name of a device matching name in the <see cref="OverrideItem"/> itself or it's child items.</param>
        public OverrideItem this[string deviceName] => GetOverrideItem(deviceName);

        /// <summary>
        /// Gets a the value matching the <paramref name="boardNumber"/> or the <paramref name="boardNumber"/> of any children of 
        /// the <see cref="OverrideItem"/> that recursively matches
        /// </summary>
        /// <param name="boardNumber">Number of a device matching name in the <see cref="OverrideItem"/> itself or it's child items.</param>
        public OverrideItem this[byte boardNumber] => GetOverrideItem(boardNumber);

        /// <summary>
        /// Gets a the value matching the <paramref name="deviceName"/> and the <paramref name="deviceName"/> of any children of 
        /// the <see cref="OverrideItem"/> that recursively matches
        /// </summary>
        /// <param name="deviceName">Name of a device matching name in the <see cref="OverrideItem"/> itself or it's child items.</param>
        /// <param name="boardNumber">Number of a device matching number in the <see cref="OverrideItem"/> itself or it's child items</param>
        public OverrideItem this[string deviceName, byte boardNumber] => GetOverrideItem(deviceName, boardNumber);

        public OverrideItem this[string parentName, Ftdi.FtdiChannel port] => GetChildItem(parentName, port);

        public OverrideItem this[string parentName, byte boardNumber, FtdiChannel port] => GetChildItem(parentName, boardNumber, port);

        /// <summary>
        /// Top-level items take precedence: board 5 on a top-level item is returned even if another
        /// item has a child with board 5; only when no top-level match exists is the first parent
        /// holding such a child asked for it.
        /// </summary>
        public OverrideItem GetOverrideItem(byte boardNumber)
        {
            if(_Collection.Any(q => q.BoardNumber == boardNumber))
            {
                return _Collection.FirstOrDefault(q => q.BoardNumber == boardNumber) ?? OverrideItem.BlankOverrideItem;
            }

            if (_Collection.Any(q => q.HasChild(boardNumber)))
            {
                // Any has already shown a matching parent exists, so the fallback only applies
                // when GetChild returns null.
                return _Collection.FirstOrDefault(q => q.HasChild(boardNumber))?.GetChild(boardNumber) ?? OverrideItem.BlankOverrideItem;
            }

            return OverrideItem.BlankOverrideItem;
        }

        public OverrideItem GetChildItem(string parentName, FtdiChannel childPort)
        {
            // Only top-level items are searched as parents, matched by device name alone; the
            // first such parent holding a child on childPort supplies the result.
            if (_Collection.Any(q => q.DeviceName == parentName && q.HasChild(childPort)))
            {
                return _Collection.FirstOrDefault(q => q.DeviceName == parentName && q.HasChild(childPort)).GetChild(childPort) ?? OverrideItem.BlankOverrideItem;
            }

            return OverrideItem.BlankOverrideItem;
        }

        /// <summary>
        /// Same precedence as the board-number overload: a top-level name match beats a child with
        /// the same name.
        /// </summary>
        public OverrideItem GetOverrideItem(string deviceName)
        {
            if (_Collection.Any(q => q.DeviceName == deviceName))
            {
                return _Collection.FirstOrDefault(q => q.DeviceName == deviceName) ?? OverrideItem.BlankOverrideItem;
            }

            if (_Collection.Any(q => q.HasChild(deviceName)))
            {
                return _Collection.FirstOrDefault(q => q.HasChild(deviceName))?.GetChild(deviceName) ?? OverrideItem.BlankOverrideItem;
            }

            return OverrideItem.BlankOverrideItem;
        }

        /// <summary>
        /// Name and board number must match on the same item, first among top-level items, then
        /// among children.
        /// </summary>
        public OverrideItem GetOverrideItem(string deviceName, byte boardNumber)
        {
            if (_Collection.Any(q => q.DeviceName == deviceName && q.BoardNumber == boardNumber))
            {
                return _Collection.FirstOrDefault(q => q.DeviceName == deviceName && q.BoardNumber == boardNumber) ?? OverrideItem.BlankOverrideItem;
            }

            if (_Collection.Any(q => q.HasChild(deviceName, boardNumber)))
            {
                return _Collection.FirstOrDefault(q => q.HasChild(deviceName, boardNumber))?.GetChild(deviceName, boardNumber) ?? OverrideItem.BlankOverrideItem;
            }

            return OverrideItem.BlankOverrideItem;
        }

        /// <summary>
        /// Narrows the two-argument GetChildItem by also requiring the parent's board number, for
        /// parents that share a device name.
        /// </summary>
        public OverrideItem GetChildItem(string parentName, byte parentBoardNumber, FtdiChannel childPort)
        {
            if (_Collection.Any(q => q.DeviceName == parentName && q.BoardNumber == parentBoardNumber && q.HasChild(childPort)))
            {
                return _Collection.FirstOrDefault(q => q.DeviceName == parentName && q.BoardNumber == parentBoardNumber && q.HasChild(childPort))
                                 .GetChild(childPort) ?? OverrideItem.BlankOverrideItem;
            }

            return OverrideItem.BlankOverrideItem;
        }

        public abstract void OnLoadDefaultFileException(Exception ex);

        protected abstract void SetFileExtensionAndFolderPath();

        /// <summary>
        /// Falls back to a fresh file from the map when the default file is absent or fails to
        /// load; exceptions go to OnLoadDefaultFileException and the trace output.
        /// </summary>
        protected void LoadDefaultFile()
        {
            try
            {
                if (DoesDefaultFileExist())
                {
                    if (!LoadFromDefaultFilePath())
                    {
                        SaveNewDefaultFile();
                    }
                }
                else
                {
                    SaveNewDefaultFile();
                }
            }
            catch (Exception e)
            {
                OnLoadDefaultFileException(e);
                Trace.WriteLine(e.Message);
            }
            finally
            {
                // Runs after both paths and after an exception: if no file counts as loaded, or
                // the model is missing or empty, the map-based default is saved, which may follow
                // a save already made in the try block.
                if (!IsFileLoaded || Model == null || !Model.OverrideItems.Any())
                {
                    SaveNewDefaultFile();
                }
            }
        }

        protected override void SetModelDefaultValues()
        {
            // Does Nothing
        }

        private void SetFileExtensionAndFolderPath(string directory, string fileExtension)
        {
            // This property is used to select the fileExtension saved as by a user
            DefaultExtension = fileExtension;
            // This property is used to select the default file saved (This shouldn't be changed)
            DefaultSelectedExportFormat = fileExtension;

            DefaultFolder = directory;
        }

        private void AddMissingItems(OverrideCollection collection)
        {
            if (collection != null && collection.OverrideItems != null)
            {
                // Map entries with no equal item in the collection are added; loaded items A and C
                // against map entries A, B and C leave B to be added.
                var itemsMissingFromCollection = _Map.Values
                    .Except(collection.OverrideItems)
                    .ToList();

                itemsMissingFromCollection.ForEach(q => collection.Add(q));
            }
        }

        private void CreateCollectionViews()
        {
            CreateColumn1CollectionViewSourceAndSetFilter();
            CreateColumn2CollectionViewSourceAndSetFilter();
            CreateColumn3CollectionViewSourceAndSetFilter();
        }

        private void CreateColumn1CollectionViewSourceAndSetFilter()
        {
            // All three sources share _Collection and differ only by the LayoutLocation filter set
            // right after.
            _Column1CollectionViewSource = new CollectionViewSource { Source = _Collection };
            SetColumn1CollectionViewFilter();
        }

        private void CreateColumn2CollectionViewSourceAndSetFilter()
        {
            _Column2CollectionViewSource = new CollectionViewSource { Source = _Collection };
            SetColumn2CollectionViewFilter();
        }

        private void CreateColumn3CollectionViewSourceAndSetFilter()
        {
            _Column3CollectionViewSource = new CollectionViewSource { Source = _Collection };
            SetColumn3CollectionViewFilter();
        }


        private void LoadObservableCollection(IEnumerable<OverrideItem> overrideItems)
        {
            // Empty input leaves _Collection as it is, which after UnloadObservableCollection
            // means empty.
            if (overrideItems == null || !overrideItems.Any()) { return; }

            foreach (var overrideItem in overrideItems)
            {
                _Collection.Add(overrideItem);
            }
        }

        private void OverrideItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two property names count as unsaved edits; RequireSave is raised and the
            // saved-at text cleared.
            if (e.PropertyName == "IsOverrideEnabled" || e.PropertyName == "Comport")
            {
                RequireSave = true;
                FileSavedAt = string.Empty;
            }
        }

        private void RemoveCustomItems(OverrideCollection collection)
        {
            if (collection != null && collection.OverrideItems != null)
            {
                // Items with no equal entry in the map are removed; ToList materialises them first
                // so removal does not alter the sequence being enumerated.
                var itemsToRemove = collection.OverrideItems
                        .Except(_Map.Values)
                        .ToList();

                itemsToRemove.ForEach(q => collection.Remove(q));
            }
        }

        private void RemoveDuplicates(OverrideCollection collection)
        {
            if (collection != null && collection.OverrideItems != null)
            {
                // GroupBy reads the whole source when enumeration starts, so the Remove and Add
                // calls inside the loop do not disturb the grouping; each group with more than one
                // member is passed to Remove and its first member added back.
                var duplicateItems = collection.OverrideItems.GroupBy(q => q);

                foreach (var duplicateItem in duplicateItems)
                {
                    if (duplicateItem.Count() > 1)
                    {
                        var overrideItem = duplicateItem.FirstOrDefault();
                        if (overrideItem == null) { continue; } // Should never hit because count > 1
                        collection.Remove(duplicateItem);
                        collection.Add(overrideItem);
                    }
                }
            }
        }

        private void SaveNewDefaultFile()
        {
            // Clearing Model first detaches the old items' handlers and empties _Collection before
            // the new model is built.
            if (Model != null) { Model = null; }

            var overrideCollection = new OverrideCollection();
            overrideCollection.Add(_Map.Values);
            Model = overrideCollection;
            SaveDefaultExecute(null);
        }

        private void ScrubCollection(OverrideCollection collection)
        {
            // Runs before the setter subscribes and loads, so items added here also get handlers
            // and appear in the columns.
            RemoveDuplicates(collection);
            RemoveCustomItems(collection);
            AddMissingItems(collection);
        }

        private void SetColumn1CollectionViewFilter()
        {
            // Each view keeps only items whose LayoutLocation is its own column; anything not
            // implementing IOverrideItemParameters is hidden.
            Column1CollectionView.Filter = item =>
            {
                if (item is IOverrideItemParameters t)
                {
                    return t.LayoutLocation == LayoutLocation.Column1;
                }

                return false;
            };
        }

        private void SetColumn2CollectionViewFilter()
        {
            Column2CollectionView.Filter = item =>
            {
                if (item is IOverrideItemParameters t)
                {
                    return t.LayoutLocation == LayoutLocation.Column2;
                }

                return false;
            };
        }

        private void SetColumn3CollectionViewFilter()
        {
            Column3CollectionView.Filter = item =>
            {
                if (item is IOverrideItemParameters t)
                {
                    return t.LayoutLocation == LayoutLocation.Column3;
                }

                return false;
            };
        }

        private void SubscribeToOverrideItemPropertyChanged(IEnumerable<OverrideItem> overrideItems)
        {
            if (overrideItems == null) { return; }

            // ToList makes a lazy sequence enumerate once; the matching unsubscribe in the Model
            // setter removes these handlers when the model is replaced.
            overrideItems.ToList()
                .ForEach(q => q.PropertyChanged += OverrideItem_PropertyChanged);
        }

        private void UnloadObservableCollection()
        {
            _Collection.Clear();
        }

        private void UnsubscribeFromOverrideItemPropertyChanged(IEnumerable<OverrideItem> overrideItems)
        {
            if (overrideItems == null) { return; }

            overrideItems.ToList()
                .ForEach(q => q.PropertyChanged -= OverrideItem_PropertyChanged);
        }
    }
}

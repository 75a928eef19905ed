/*
 * Base view model for choosing, loading and saving one of several methods, each a file type with
 * its own extension and view model. The constructor builds one method item per parameter entry,
 * selects the first, and wires publishers and a subscriber that share one filter string. Setting
 * the current method publishes its extension so views in the same filter group update their
 * visibility, unless publishing is disabled. Loading uses an open-file dialog that lists each
 * method's extension, and the chosen file's extension can switch the current method before the
 * matching view model loads the file.
 */
using Belrador.Common.Modules.Method.Item;
using Belrador.Common.Modules.Method.Maps;
using Belrador.Common.Modules.Method.Models;
using Belrador.Common.Modules.Method.ViewItem;
using Belrador.MVVM.Commands;
using Belrador.MVVM.Models;
using Belrador.MVVM.Models.Base;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Belrador.Common.Modules.Method.ViewModels
{
    public abstract class MethodViewModelBase<TMethodType, TViewType> : EventAggregatorBindableBase, IRefreshable
    {
        private readonly CurrentMethodChangedPublisher _CurrentMethodChangedPublisher;
        private readonly string _DefaultFolder;
        private readonly DefaultMethodChangedSubscriber _DefaultMethodChangedSubscriber;

        #region Fields
        private MethodItem<TMethodType, TViewType> _CurrentMethod;
        #endregion //Fields

        #region Publishers
        private readonly Modules.HideBehavior.Filtered.HideBehaviorFilteredPublisher<string, string> _CurrentMethodHideBehaviorPublisher;
        #endregion //Publishers

        /// <summary>
        /// When true, loading a file also makes the method matching its extension current; the
        /// constructor turns this on as its last step.
        /// </summary>
        private bool _SetCurrentMethodFromLoadDialogResult;
        /// <summary>
        /// Suppresses both the hide-behavior value and the current-method event, in the setter and
        /// in Refresh; the current method itself still changes.
        /// </summary>
        private bool _DisablePublishing;

        #region Constructor
        public MethodViewModelBase(IEventAggregator eventAggregator, IEnumerable<IMethodItemParameters<TMethodType, TViewType>> itemParameters, string defaultFolder, string filter) : base(eventAggregator)
        {
            #region Exceptions
            if (itemParameters == null || !itemParameters.Any())
            {
                throw new ArgumentException("Method Item parameters cannot be null or empty");
            }
            #endregion //Exceptions

            _DefaultFolder = defaultFolder;
            MethodItems = CreateMethodItems(itemParameters, filter);

            #region Exceptions
            if (MethodItems == null || !MethodItems.Any())
            {
                throw new ArgumentException("Method Items cannot be null or empty");
            }
            #endregion //Exceptions

            // The view item map is taken from the first entry only. When the parameters come from
            // one MethodMapBase they all share it, so it holds every method's views.
            MethodViewItemMap = itemParameters.First().MethodViewItemMap;
            // CreateMethodItems has already filled the map, so it must run before this line.
            ViewItems = MethodViewItemMap.Values;
            // Both publishers must exist before CurrentMethod is set, because the setter calls
            // them.
            _CurrentMethodChangedPublisher = new CurrentMethodChangedPublisher(eventAggregator, filter);
            _CurrentMethodHideBehaviorPublisher = new Modules.HideBehavior.Filtered.HideBehaviorFilteredPublisher<string, string>(eventAggregator, "CurrentMethod", filter);

            // Selecting the first item publishes its extension right away, so views sharing the
            // filter learn the starting method.
            CurrentMethod = MethodItems.First();

            LoadMethodCommand = new BelradorCommand(LoadMethodExecute, true);
            SaveMethodCommand = new BelradorCommand(SaveMethodExecute, true);

            // Attached only after the initial selection; default-method events published before
            // this subscriber exists are not received.
            _DefaultMethodChangedSubscriber = new DefaultMethodChangedSubscriber(eventAggregator, filter);
            _DefaultMethodChangedSubscriber.DefaultMethodChanged += OnDefaultMethodChanged;

            EnableSetCurrentMethodFromLoadDialogResult();
        }
        #endregion //Constructor

        #region Properties
        public MethodViewItemMap<TMethodType, TViewType> MethodViewItemMap { get; }
        #endregion //Properties

        #region Methods
        public void DisablePublishing()
        {
            _DisablePublishing = true;
        }

        public void EnablePublishing()
        {
            _DisablePublishing = false;
        }

        /// <summary>
        /// Returns null when the current view model is not a T.
        /// </summary>
        public T GetCurrentMethodViewModel<T>() where T : class
        {
            return CurrentMethod?.ViewModel as T;
        }
        #endregion //Methods

        #region Method Bound Public Properties
        public MethodItem<TMethodType, TViewType> CurrentMethod
        {
            get { return _CurrentMethod; }
            private set
            {
                // SetProperty returns false when the same item is set again, so nothing is
                // republished; Refresh forces a republish.
                if (SetProperty(ref _CurrentMethod, value))
                {
                    if (!_DisablePublishing)
                    {
                        // Publishes null when value is null; the hide-behavior value is set first,
                        // then the current-method event is raised.
                        _CurrentMethodHideBehaviorPublisher.SetValue(value?.Extension);
                        _CurrentMethodChangedPublisher.RaiseCurrentMethodChanged(value?.Extension);
                    }
                }
            }
        }

        public BelradorCommand LoadMethodCommand { get; }

        public IEnumerable<MethodItem<TMethodType, TViewType>> MethodItems { get; }

        public BelradorCommand SaveMethodCommand { get; }

        public IEnumerable<IMethodViewItem> ViewItems { get; }
        #endregion //Method Bound Public Properties

        #region Method Bound Private Properties
        /// <summary>
        /// Reads CurrentMethod without a null check. That is sound because the constructor sets it
        /// from a non-empty list, and the private setter only ever receives items found in
        /// MethodItems.
        /// </summary>
        private string _DefaultExtension
        {
            get
            {
                return CurrentMethod.Extension;
            }
        }

        private int _ExtensionIndex
        {
            get
            {
                // This is the method's 1-based index from MethodMapBase, used as the dialog's
                // FilterIndex to preselect the current method; for example, index 2 picks
                // BuildFilter's second entry when items keep their numbered order.
                return CurrentMethod.Index;
            }
        }

        private IEnumerable<string> _Extensions
        {
            get
            {
                return MethodItems.Select(q => q.Extension);
            }
        }
        #endregion //Method Bound Private Properties

        #region Methods

        #region Public Methods
        /// <summary>
        /// Returns the chosen path, or null when the dialog closes with any result other than OK.
        /// </summary>
        public string GetFilePathFromLoadDialog()
        {
            OpenFileDialog loadFileDialog = new OpenFileDialog()
            {
                DefaultExt = _DefaultExtension,
                Filter = BuildFilter(),
                FilterIndex = _ExtensionIndex,
                InitialDirectory = _DefaultFolder,
            };
            if (loadFileDialog.ShowDialog() == DialogResult.OK)
            {
                return loadFileDialog.FileName;
            }

            return null;
        }

        /// <summary>
        /// Returns null when no item has that method type; the match uses Equals on the item's
        /// method type.
        /// </summary>
        public MethodItem<TMethodType, TViewType> GetMethodItemByMethodType(TMethodType methodType)
        {
            if (!MethodItems.Any(q => q.MethodType.Equals(methodType)))
            {
                return null;
            }

            return MethodItems.First(q => q.MethodType.Equals(methodType));
        }

        /// <summary>
        /// Republishes the current extension even if it has not changed, in the opposite order to
        /// the setter: the event is raised first, then the hide-behavior value is set.
        /// </summary>
        public void Refresh()
        {
            if (!_DisablePublishing)
            {
                _CurrentMethodChangedPublisher.RaiseCurrentMethodChanged(CurrentMethod.Extension);
                _CurrentMethodHideBehaviorPublisher.SetValue(CurrentMethod.Extension);
            }
        }
        #endregion //Public Methods

        #region Protected Methods
        protected void DisableSetCurrentMethodFromLoadDialogResult()
        {
            _SetCurrentMethodFromLoadDialogResult = false;
        }

        protected void EnableSetCurrentMethodFromLoadDialogResult()
        {
            _SetCurrentMethodFromLoadDialogResult = true;
        }

        /// <summary>
        /// Returns false and leaves the current method unchanged when no item has the method type;
        /// if several items share a type, the first one wins.
        /// </summary>
        protected bool SetCurrentMethod(TMethodType methodType)
        {
            if (!MethodItems.Any(q => q.MethodType.Equals(methodType)))
            {
                return false;
            }

            CurrentMethod = MethodItems.First(q => q.MethodType.Equals(methodType));
            return true;
        }

        /// <summary>
        /// Looks up the extension case-insensitively; blank input or no match returns false without
        /// changing the current method.
        /// </summary>
        protected bool SetCurrentMethod(string extension)
        {
            if (string.IsNullOrWhiteSpace(extension))
            {
                return false;
            }

            if (!MethodItems.Any(q => q.Extension.ToUpper() == extension.ToUpper()))
            {
                return false;
            }

            CurrentMethod = MethodItems.First(q => q.Extension.ToUpper() == extension.ToUpper());
            return true;
        }
        #endregion //Protected Methods

        #region Private Methods
        /// <summary>
        /// Builds the dialog filter; for example, extensions abc and def give "abc files
        /// (*.abc)|*.abc|def files (*.def)|*.def|All files (*.*)|*.*", with the All files entry
        /// always last.
        /// </summary>
        private string BuildFilter()
        {
            List<string> Filters = new List<string>();
            string filter = string.Empty;

            foreach (string extension in _Extensions)
            {
                Filters.Add($"{extension} files (*.{extension})|*.{extension}");
            }

            foreach (string xmlFilter in Filters)
            {
                filter += $"{xmlFilter}|";
            }

            filter += $"All files (*.*)|*.*";
            return filter;
        }

        /// <summary>
        /// Each item builds its views during construction and registers them in the shared view
        /// item map.
        /// </summary>
        private IEnumerable<MethodItem<TMethodType, TViewType>> CreateMethodItems(IEnumerable<IMethodItemParameters<TMethodType, TViewType>> itemParameters, string filter)
        {
            List<MethodItem<TMethodType, TViewType>> items = new List<MethodItem<TMethodType, TViewType>>();
            foreach (var itemParameter in itemParameters)
            {
                items.Add(new MethodItem<TMethodType, TViewType>(EventAggregator, itemParameter, filter));
            }
            return items;
        }

        private MethodItem<TMethodType, TViewType> GetMethodItemByExtension(string extension)
        {
            if (string.IsNullOrWhiteSpace(extension))
            {
                return null;
            }

            if (!MethodItems.Any(q => q.Extension.ToUpper() == extension.ToUpper()))
            {
                return null;
            }

            return MethodItems.First(q => q.Extension.ToUpper() == extension.ToUpper());
        }

        /// <summary>
        /// Returns false for a null or empty path, which is what a cancelled dialog yields, and
        /// also when no method has the file's extension; otherwise returns the view model's load
        /// result.
        /// </summary>
        public bool LoadMethodFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // Takes the text after the last dot, without the dot; for example, a path ending in
            // run.ABC gives ABC, which later matches case-insensitively.
            string methodExtension = System.IO.Path.GetExtension(path).TrimStart('.');
            if (_SetCurrentMethodFromLoadDialogResult)
            {
                // The result is ignored. With the flag off, the file still loads into the matching
                // item's view model, but CurrentMethod does not change.
                SetCurrentMethod(methodExtension);
            }

            var methodItem = GetMethodItemByExtension(methodExtension);
            // The lookup does not depend on the current method, so the file goes to the view model
            // whose extension it has.
            return methodItem?.ViewModel.LoadFromPath(path) ?? false;
        }

        /// <summary>
        /// Overridable. The base version opens the dialog and loads the chosen file, and does
        /// nothing when the dialog is cancelled.
        /// </summary>
        protected virtual void LoadMethodExecute(object obj)
        {
            string path = GetFilePathFromLoadDialog();
            LoadMethodFromPath(path);
        }

        private void OnDefaultMethodChanged(object sender, string e)
        {
            // Blank extensions are ignored; an unknown extension reaches SetCurrentMethod, which
            // returns false and changes nothing.
            if (string.IsNullOrWhiteSpace(e))
            {
                return;
            }

            SetCurrentMethod(e);
        }

        protected virtual void SaveMethodExecute(object obj)
        {
            // Saves through the current method's view model to whatever file path that view model
            // has selected.
            CurrentMethod.ViewModel.SaveToSelectedFilePath();
        }

        #endregion //Private Methods

        #endregion //Methods
    }
}

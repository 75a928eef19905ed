/*
 * Lets a user pick a file through a Windows Forms open dialog and passes the choice to the rest of
 * the application through the event aggregator. The constructors register the default extension,
 * create the two publishers and a busy-state view model, and wire FileSelectCommand. When the
 * command runs, it builds the dialog filter from the registered extensions and stores the picked
 * extension and then the path. Setting SelectedFile publishes both the raw path and the display
 * text. Derived classes can register more extensions and preselect a filter entry at any time
 * before the command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrador.Common.Modules.ApplicationStatus.ViewModels;
using Belrador.Common.Modules.Process.Events;
using Belrador.Common.Modules.Process.Publishers;
using Belrador.MVVM.Commands;
using Prism.Events;

namespace Belrador.Common.Modules.Process
{
	public abstract class FileSelectProcessBase : ProcessBase, IFileSelectProcess
    {
        #region Fields

        /// <summary>
        /// Publishes the display text from FileName each time SelectedFile changes.
        /// </summary>
        private FileNamePub _FileNamePub;

        /// <summary>
        /// Publishes the raw selected path, or an empty string after a cancelled dialog.
        /// </summary>
        private FileSelectedPub _FileSelectedPub;

        /// <summary>
        /// Each property change on this view model makes FileSelectCommand re-query
        /// FileSelectCanExecute, which blocks file selection while IsBusy is true.
        /// </summary>
        private IsBusyViewModel _IsBusyViewModel;

        private string _SelectedFile;

        private string _SelectedFileExt;

        /// <summary>
        /// Registered extensions, with the same string as key and value. Keys use the default
        /// case-sensitive comparer, so "csv" and "CSV" would be two entries. BuildFilter and
        /// SetExtensionIndex both enumerate this same dictionary, so a counted position matches a
        /// filter position.
        /// </summary>
        private readonly Dictionary<string, string> _Extensions = new Dictionary<string, string>();

        private string _Extension = string.Empty;

        /// <summary>
        /// 1-based index into the dialog filter; it stays 1 unless SetExtensionIndex picks another
        /// registered extension.
        /// </summary>
        private int _FilterIndex = 1;
        #endregion Fields

        #region Constructors

        public FileSelectProcessBase(IEventAggregator eventAggregator, string @extension, string folderPath)
            : base(eventAggregator)
        {
            // Set first, so the default extension is the first registered entry and matches the
            // initial filter index of 1.
            Extension = @extension;

            DefaultFolderPath = folderPath;

            // Name and ProcessGroup come from the base constructor, which derives them from the
            // runtime type and its assembly.
            _FileSelectedPub = new FileSelectedPub(eventAggregator, Name, ProcessGroup);

            _FileNamePub = new FileNamePub(eventAggregator, Name, ProcessGroup);

            _IsBusyViewModel = new IsBusyViewModel(eventAggregator, Name, true);

            _IsBusyViewModel.PropertyChanged += IsBusyViewModel_PropertyChanged;

            FileSelectCommand = new BelradorCommand(FileSelectExecute, FileSelectCanExecute);
        }

        /// <summary>
        /// Same wiring as the other constructor, but the caller's name and group are used for the
        /// base and for the publishers.
        /// </summary>
        public FileSelectProcessBase(IEventAggregator eventAggregator, string name, string processGroup, string @extension, string folderPath)
            : base(eventAggregator, name, processGroup)
        {
            Extension = @extension;

            DefaultFolderPath = folderPath;

            _FileSelectedPub = new FileSelectedPub(eventAggregator, name, processGroup);

            _FileNamePub = new FileNamePub(eventAggregator, name, processGroup);

            _IsBusyViewModel = new IsBusyViewModel(eventAggregator, name, true);

            _IsBusyViewModel.PropertyChanged += IsBusyViewModel_PropertyChanged;

            FileSelectCommand = new BelradorCommand(FileSelectExecute, FileSelectCanExecute);
        }

        #endregion Constructors

        #region Properties

        public string DefaultFolderPath { get; protected set; }

        public string Extension
        {
            get
            {
                return _Extension;
            }

            protected set
            {
                // The value is registered only when it actually changes and is not blank. A blank
                // value still replaces Extension but leaves earlier entries in the dictionary.
                if (SetProperty(ref _Extension, value) && !string.IsNullOrWhiteSpace(value))
                {
                    if (!_Extensions.ContainsKey(value))
                    {
                        _Extensions.Add(value, value);
                    }
                }
            }
        }

        public virtual string FileName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SelectedFile))
                {
                    return "No File Loaded";
                }

                // Replace strips every occurrence of the folder path. With DefaultFolderPath
                // "C:\in\", the path "C:\in\a.csv" shows as "Loaded File: a.csv"; a path outside
                // that folder is shown whole.
                var fileName = SelectedFile.Replace(DefaultFolderPath, "");

                return $"Loaded File: {fileName}";
            }
        }

        public BelradorCommand FileSelectCommand { get; private set; }

        public string SelectedFile
        {
            get
            {
                return _SelectedFile;
            }
            private set
            {
                // Runs only on a real change, so picking the same file twice publishes nothing the
                // second time. FileName is raised before publishing because it is computed from
                // the new value.
                if (SetProperty(ref _SelectedFile, value))
                {
                    RaisePropertyChanged(nameof(FileName));

                    _FileSelectedPub.SetValue(value);

                    _FileNamePub.SetValue(FileName);
                }
            }
        }

        public string SelectedFileExt
        {
            get
            {
                return _SelectedFileExt;
            }
            private set
            {
                SetProperty(ref _SelectedFileExt, value);
            }
        }

        #endregion Properties

        #region Methods

        public override void DisableAllCommands()
        {
            base.DisableAllCommands();
            // The file command is not part of the base command set, so it is toggled here along
            // with the base commands.
            FileSelectCommand.Disable();
        }

        public override void EnableAllCommands()
        {
            base.EnableAllCommands();
            FileSelectCommand.Enable();
        }

        /// <summary>
        /// Blank values and values already registered are ignored; a new value becomes one more
        /// entry in the dialog filter list.
        /// </summary>
        protected void AddExtensionAndExportFormat(string @extension)
        {
            if (string.IsNullOrWhiteSpace(@extension))
            {
                return;
            }

            if (_Extensions.ContainsKey(@extension))
            {
                return;
            }

            _Extensions.Add(@extension, @extension);
        }

        /// <summary>
        /// Counts 1-based positions because OpenFileDialog.FilterIndex starts at 1. Keys are
        /// compared ignoring case; if none matches, the loop runs to the end, and the last
        /// extension is chosen.
        /// </summary>
        protected void SetExtensionIndex(string @extension)
        {
            if (string.IsNullOrWhiteSpace(@extension))
            {
                return;
            }

            // Example with "csv" then "txt" registered: "txt" stops the loop with count at 2,
            // giving filter index 2.
            int count = 0;

            foreach (var pair in _Extensions)
            {
                count++;
                if (pair.Key.Equals(@extension, StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
            }

            // An empty dictionary leaves count at 0, which SetFilterIndex turns back into 1.
            SetFilterIndex(count);
        }

        protected void SetInitialFileSelected(string path)
        {
            SelectedFile = path;
        }

        /// <summary>
        /// With "csv" and "txt" registered, the result is "csv files (*.csv)|*.csv|txt files
        /// (*.txt)|*.txt|All files (*.*)|*.*". With none registered, only the all-files pair
        /// remains. The all-files entry always comes last, so its filter index is the extension
        /// count plus one.
        /// </summary>
        private string BuildFilter()
        {
            var filters = new List<string>();
            var retVal = string.Empty;

            foreach (var pair in _Extensions)
            {
                filters.Add($"{pair.Value} files (*.{pair.Key})|*.{pair.Key}");
            }

            foreach (var filter in filters)
            {
                retVal += $"{filter}|";
            }

            retVal += "All files (*.*)|*.*";

            return retVal;
        }

        /// <summary>
        /// This must be a fleshed out Can Execute Function. Don't do this in child classes
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool FileSelectCanExecute(object arg)
        {
            if (IsBusy)
            {
                return false;
            }

            return true;
        }

        private void FileSelectExecute(object obj)
        {
            // The filter is rebuilt on every run, so extensions registered after construction
            // appear. ShowDialog blocks until the user closes the dialog.
            var openFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                DefaultExt = Extension,
                Filter = BuildFilter(),
                FilterIndex = _FilterIndex,
                InitialDirectory = DefaultFolderPath
            };

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The extension is stored before SelectedFile, so handlers reacting to the
                // SelectedFile change already see the matching SelectedFileExt.
                GetSelectedFileExtFromDialogFileName(openFileDialog.FileName);
                SelectedFile = openFileDialog.FileName;
            }
            else
            {
                // Cancelling clears the selection, which publishes an empty path and the "No File
                // Loaded" text. SelectedFileExt keeps its previous value.
                SelectedFile = string.Empty;
            }
        }

        /// <summary>
        /// Handles export formats with a '.' in the extension
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool GetSelectedFileExtFromDialogFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return false;
            }

            var ext = string.Empty;
            // Only the name part is split, so dots in folder names are ignored.
            var splitFileNames = System.IO.Path.GetFileName(fileName).Split('.');
            var splitFileVals = splitFileNames.Length;

            if (splitFileVals <= 0)
            {
                return false;
            }

            // If any registered format contains a dot, every file name with three or more
            // dot-separated parts gets a two-part extension.
            var hasMultiPartFormat = false;
            foreach (var format in _Extensions)
            {
                if (format.Value.Contains("."))
                {
                    hasMultiPartFormat = true;
                }
            }

            // Examples: "data.csv" gives "csv". With a format such as "export.xml" registered,
            // "data.export.xml" gives "export.xml", while "data.csv" still gives "csv" because it
            // has only two parts.
            ext = splitFileNames[splitFileVals - 1];

            if (hasMultiPartFormat && splitFileVals > 2)
            {
                ext = splitFileNames[splitFileVals - 2] + "." + ext;
            }

            // A name ending in a dot yields an empty last part, so false is returned and
            // SelectedFileExt keeps its previous value.
            if (string.IsNullOrWhiteSpace(ext))
            {
                return false;
            }

            SelectedFileExt = ext;

            return true;
        }

        private void IsBusyViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            FileSelectCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Any index outside the range 1 to the number of extensions falls back to 1, so the
        /// all-files entry that BuildFilter appends is never preselected.
        /// </summary>
        private void SetFilterIndex(int index)
        {
            if (_Extensions == null || !_Extensions.Any())
            {
                _FilterIndex = 1;
                return;
            }
            if (index > _Extensions.Count())
            {
                _FilterIndex = 1;
                return;
            }
            if (index < 1)
            {
                _FilterIndex = 1;
                return;
            }

            _FilterIndex = index;
        }
        #endregion Methods
    }
}

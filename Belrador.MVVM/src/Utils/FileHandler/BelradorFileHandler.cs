/*
 * Loads and saves one XML data model, either through Windows Forms file dialogs or through
 * explicit paths. It exposes bindable state (file name, loading and loaded flags, save-required
 * flag, error text) through BindableBase change notifications. A dictionary of extensions and
 * labels feeds both the dialog filter strings and the matching of extensions in chosen file names.
 * A load runs through LoadFromPath, the serialization helper and then the FileLoaded event
 * carrying the model. A save runs through SaveToPath, the removal of repeated extensions,
 * FileSaving, serialization and then FileSaved. Failures are caught, stored in FileErrorMessage,
 * traced, and returned as false.
 */
using Belrador.MVVM.Utils.Serialization;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Belrador.MVVM.Utils.FileHandler
{
    internal sealed class BelradorFileHandler<TDataModel> : BindableBase, IFileHandler<TDataModel>, IDisposable where TDataModel : class, new() 
    {
        #region Private Field(s)

        private string _DefaultExtension;
        private string _DefaultFolder;
        private string _DefaultSelectedExportFormat;
        private string _ErrorMessage;
        private string _FileName = string.Empty;
        private string _FileSavedAt = string.Empty;
        private bool _IsFileLoading;
        private bool _IsFileLoaded;
        private bool _RequireSave;
        private string _SelectedFileExt;
        private string _SelectedFileName;
        /// <summary>
        /// One helper per handler. The helper itself keeps a single static serializer per model
        /// type.
        /// </summary>
        private BelradorFileSerializationHelper<TDataModel> _SerializationHelper = new BelradorFileSerializationHelper<TDataModel>();
        /// <summary>
        /// Key is an extension without a dot, used as "*.{key}" in filters. Value is the label
        /// shown in the filter. BuildFilter and GetExtensionIndex both walk this dictionary in its
        /// enumeration order, so their positions line up.
        /// </summary>
        private Dictionary<string, string> _Extensions = new Dictionary<string, string>();

        private bool _Disposed;

        #endregion Private Field(s)

        #region Events

        public event FileLoadedHandler<TDataModel> FileLoaded;
        public event FileLoadingHandler FileLoading;
        public event FileSavedHandler FileSaved;
        public event FileSavingHandler FileSaving;

        #endregion Events

        #region Public Constructor(s)

        /// <summary>
        /// No setup happens here: the folder, extensions and the default pair all start unset until
        /// the Set methods are called.
        /// </summary>
        internal BelradorFileHandler()
        {
            
        }

        #endregion Public Constructor(s)

        #region Public Propert(ies)(y/ies)

        public string DefaultExtension
        {
            get
            { 
                return _DefaultExtension;
            }
            private set
            {
                // SetProperty returns false when the value is unchanged, so setting the same
                // extension again registers nothing.
                if(!SetProperty(ref _DefaultExtension, value))
                {
                    return;
                }

                // The default pair is registered only once both halves are known. For example,
                // SetDefaultExtensionAndExportFormat("xml") sets the extension first while the
                // format is still null, so nothing is added here. The format setter below then
                // adds "xml" mapped to "xml".
                if (!_Extensions.ContainsKey(value) && !string.IsNullOrEmpty(DefaultSelectedExportFormat))
                {
                    _Extensions.Add(value, DefaultSelectedExportFormat);
                }

                // Runs even when no pair was added, so the first default extension becomes the
                // preselected filter.
                SetSelectedFileExtIfEmpty();
            }
        }
        public string DefaultFilePath
        {
            get
            {
                // The folder is concatenated as is, so it must end with a separator, and the
                // extension must have no dot. For example, folder "data\" and extension "xml" give
                // "data\Default.xml".
                return $@"{_DefaultFolder}{"Default"}.{DefaultExtension}";
            }
        }
        public string DefaultFolder
        {
            get
            {
                return _DefaultFolder;
            }
        }
        public string DefaultSelectedExportFormat
        {
            get
            {
                return _DefaultSelectedExportFormat;
            }
            private set
            {
                if (SetProperty(ref _DefaultSelectedExportFormat, value))
                {
                    if (string.IsNullOrEmpty(DefaultExtension))
                    {
                        return;
                    }

                    // Mirrors the extension setter, covering the case where the extension was set
                    // first.
                    if(!_Extensions.ContainsKey(DefaultExtension) && !string.IsNullOrEmpty(value))
                    {
                        _Extensions.Add(DefaultExtension, value);
                    }
                }
            }
        }
        public string FileErrorMessage
        {
            get
            {
                return _ErrorMessage;
            }
            private set
            {
                SetProperty(ref _ErrorMessage, value);
            }
        }
        public string FileName
        {
            get
            {
                return _FileName;
            }
            private set
            {
                if(SetProperty(ref _FileName, value))
                {
                    // ShortFileName is computed from FileName, so bindings to it are notified as
                    // well.
                    RaisePropertyChanged(nameof(ShortFileName));
                }
            }
        }
        public string FileSavedAt
        {
            get
            {
                return _FileSavedAt;
            }
            private set
            {
                SetProperty(ref _FileSavedAt, value);
            }
        }
        public bool IsFileLoaded
        {
            get
            {
                return _IsFileLoaded;
            }
            private set
            {
                SetProperty(ref _IsFileLoaded, value);
            }
        }
        public bool IsFileLoading
        {
            get
            {
                return _IsFileLoading;
            }
            private set
            {
                SetProperty(ref _IsFileLoading, value);
            }
        }
        public bool RequireSave
        {
            get
            {
                return _RequireSave;
            }
            // Public so callers can flag unsaved changes. A successful load or save clears it.
            set
            {
                SetProperty(ref _RequireSave, value);
            }
        }
        public string RequireSaveMessage
        {
            get
            {
                return "Save Required";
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
        public string SelectedFileName
        {
            get
            {
                return _SelectedFileName;
            }
            private set
            {
                SetProperty(ref _SelectedFileName, value);
            }
        }
        public string ShortFileName
        {
            get
            {
                string shortFileName = "";

                if (string.IsNullOrWhiteSpace(FileName))
                {
                    shortFileName = "File Not Loaded";
                }
                else
                {
                    // Removes every occurrence of the default folder text. For example,
                    // "data\a.xml" with folder "data\" shows "a.xml", and a file outside that
                    // folder shows its full path.
                    string trimmedFileName = FileName.Replace(DefaultFolder, "");
                    shortFileName = $"{trimmedFileName}";
                }

                return shortFileName;
            }
        }

        #endregion Public Propert(ies)(y/ies)

        #region Public Method(s)

        /// <summary>
        /// The label is the extension itself. Blank and already-registered extensions are ignored.
        /// </summary>
        public void AddExtensionAndExportFormat(string extension)
        {
            if(string.IsNullOrWhiteSpace(extension))
            {
                return;
            }

            if(_Extensions.ContainsKey(extension))
            {
                return;
            }

            _Extensions.Add(extension, extension);
        }

        /// <summary>
        /// Only records the chosen path and its extension in SelectedFileName and SelectedFileExt;
        /// nothing is read from the file. The filter matching the previous selection is
        /// preselected. Returns false when the dialog is cancelled or no extension can be taken
        /// from the name.
        /// </summary>
        public bool CallLoadDialog()
        {
            OpenFileDialog saveFileDialog = new OpenFileDialog();
            saveFileDialog.DefaultExt = DefaultExtension;
            saveFileDialog.Filter = BuildFilter();
            saveFileDialog.FilterIndex = GetExtensionIndex();
            saveFileDialog.InitialDirectory = _DefaultFolder;;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                if(!GetSelectedFileExtFromDialogFileName(saveFileDialog.FileName))
                {
                    return false;
                }

                SelectedFileName = saveFileDialog.FileName;
                return true;
            }

            return false;
        }

        /// <summary>
        /// A missing file, an empty file, or any exception while checking all count as not
        /// existing.
        /// </summary>
        public bool DoesDefaultFileExist()
        {
            try
            {
                if (!System.IO.File.Exists(DefaultFilePath))
                {
                    return false;
                }

                var info = new FileInfo(DefaultFilePath);
                if (info.Length <= 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Unlike CallLoadDialog, this always preselects the first filter and loads the chosen file
        /// at once.
        /// </summary>
        public bool Load()
        {
            OpenFileDialog saveFileDialog = new OpenFileDialog();
            saveFileDialog.DefaultExt = DefaultExtension;
            saveFileDialog.Filter = BuildFilter();
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.InitialDirectory = _DefaultFolder; ;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                return LoadFromPath(saveFileDialog.FileName);
            }

            return false;
        }

        public bool LoadFromPath(string path)
        {
            bool wasSuccessful = false;
            DeserializeResult<TDataModel> deserializeResult = null;

            try
            {
                // IsFileLoading is set before FileLoading is raised, so handlers already see it
                // set.
                IsFileLoading = true;
                RaiseFileLoading(path);

                deserializeResult = _SerializationHelper.Deserialize(path);

                // A failed result is turned into an exception so that one catch block handles both
                // kinds of failure.
                if (!deserializeResult.WasSuccessful)
                {
                    throw new Exception($"Deserialization Failed.  Was StreamWriter: {deserializeResult.WasStreamWriterError}, " +
                        $"Was Xml Serializer: {deserializeResult.WasXmlSerializerError}, Error: {deserializeResult.ErrorMessage}");
                }

                wasSuccessful = deserializeResult.WasSuccessful;
            }
            catch (Exception exception)
            {
                // After a failure, IsFileLoaded, FileName and RequireSave keep their previous
                // values.
                IsFileLoading = false;
                FileErrorMessage = $"LoadFromPath {path} Error: {exception.Message}";
                Trace.WriteLine(FileErrorMessage);
                Trace.WriteLine(exception.StackTrace);
            }

            if (wasSuccessful)
            {
                // FileLoaded is raised before FileName and the flags change, so handlers still see
                // the previous FileName with IsFileLoading true. This block is outside the try, so
                // exceptions from handlers reach the caller.
                RaiseFileLoaded(deserializeResult.DeserializedModel);
                RequireSave = false;
                ResetFileSavedAt();
                FileName = path;
                IsFileLoading = false;
                IsFileLoaded = true;
            }

            return wasSuccessful;
        }

        public void RemoveExtensionAndExportFormat(string extension)
        {
            if (!_Extensions.ContainsKey(extension))
            {
                return;
            }

            _Extensions.Remove(extension);
        }

        public void ResetFileSavedAt()
        {
            FileSavedAt = string.Empty;
        }

        /// <summary>
        /// Cancelling the dialog returns false without raising any event.
        /// </summary>
        public bool Save(TDataModel dataModel)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = DefaultExtension;
            saveFileDialog.Filter = BuildFilter();
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.InitialDirectory = DefaultFolder;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                return SaveToPath(saveFileDialog.FileName, dataModel);
            }

            return false;
        }

        public bool SaveToPath(string path, TDataModel dataModel)
        {
            // The trimmed path is used for the event, the write and FileName alike.
            string trimmedPath = TrimDuplicateFileExtensions(path);

            if(FileSaving != null)
            {
                // Raised before anything is written, and also when the write later fails.
                FileSaving(this, trimmedPath);
            }

            bool wasSuccessful = false;
            try
            {
                SerializeResult serializationResult = _SerializationHelper.Serialize(trimmedPath, dataModel);
                if (!serializationResult.WasSuccessful)
                {
                    throw new Exception($"Serialization Failed.  Was StreamWriter: {serializationResult.WasStreamWriterError}, " +
                        $"Was Xml Serializer: {serializationResult.WasXmlSerializerError}, Error: {serializationResult.ErrorMessage}");
                }
                wasSuccessful = true;
                // State is updated only after the bytes were written.
                RequireSave = false;
                FileName = trimmedPath;
                // A display string holding the local short time.
                FileSavedAt = $"File Saved. {DateTime.Now.ToShortTimeString()}";
            }
            catch(Exception exception)
            {
                // On failure RequireSave and FileName stay unchanged, and FileSaved is not raised.
                FileErrorMessage = $"StreamWriter: {trimmedPath} Error: {exception.Message}";
                Trace.WriteLine(FileErrorMessage);
                Trace.WriteLine(exception.StackTrace);
            }

            if(wasSuccessful)
            {
                // Outside the try, so exceptions from FileSaved handlers reach the caller.
                RaiseFileSaved();
            }

            return wasSuccessful; 
        }

        /// <summary>
        /// Always asks through a dialog, preselecting the filter for SelectedFileExt, then saves to
        /// the picked path.
        /// </summary>
        public bool SaveToSelectedFilePath(TDataModel dataModel)
        {
            if(!CallSaveDialog())
            {
                return false;
            }

            return SaveToPath(SelectedFileName, dataModel);
        }

        public void SetDefaultExtension(string defaultExtension)
        {
            DefaultExtension = defaultExtension;
        }

        /// <summary>
        /// The same string becomes both the extension key and its label.
        /// </summary>
        public void SetDefaultExtensionAndExportFormat(string extension)
        {
            SetDefaultExtension(extension);
            SetDefaultSelectedExportFormat(extension);
        }

        public void SetDefaultFolder(string defaultFolder)
        {
            // Stored raw. It is used as the dialogs' initial directory and concatenated in
            // DefaultFilePath and ShortFileName.
            _DefaultFolder = defaultFolder;
        }

        public void SetDefaultSelectedExportFormat(string defaultSelectedExportFormat)
        {
            DefaultSelectedExportFormat = defaultSelectedExportFormat;
        }

        public void SetSelectedFileExt(string selectedFileExt)
        {
            SelectedFileExt = selectedFileExt;
        }

        #endregion Public Method(s)

        #region Private Method(s)

        /// <summary>
        /// For {"xml": "xml"} this builds "xml files (*.xml)|*.xml|All files (*.*)|*.*". The
        /// all-files entry is always last, at position count + 1.
        /// </summary>
        private string BuildFilter()
        {
            var pairs = new List<string>();
            string finalString = string.Empty;

            //Add all the extensions
            foreach (var entry in _Extensions)
            {
                pairs.Add($"{entry.Value} files (*.{entry.Key})|*.{entry.Key}");
            }

            foreach (string pair in pairs)
            {
                finalString += $"{pair}|";
            }

            //Always add the all files extension
            finalString += $"All files (*.*)|*.*";

            return finalString;

        }

        private bool CallSaveDialog()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();   
            saveFileDialog.DefaultExt = DefaultExtension;
            saveFileDialog.Filter = BuildFilter();
            saveFileDialog.FilterIndex = GetExtensionIndex();
            saveFileDialog.InitialDirectory = DefaultFolder;
            
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                SelectedFileName = saveFileDialog.FileName;
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Returns the one-based position of the selected extension in the filter, or 1 when
        /// nothing is selected or nothing matches. The key is compared with the selection ignoring
        /// case.
        /// </summary>
        private int GetExtensionIndex()
        {
            int index = 0;

            if (!string.IsNullOrWhiteSpace(SelectedFileExt))
            {
                foreach (var entry in _Extensions)
                {
                    // Counting starts at 1 to match the one-based FilterIndex of the dialogs.
                    index++;
                    if (entry.Key.Equals(SelectedFileExt, StringComparison.OrdinalIgnoreCase))
                    {
                        return index;
                    }
                }
            }

            return 1;
        }

        /// <summary>
        /// Takes the text after the last dot of the file name. If any label contains a dot and the
        /// name has two dots or more, it takes the last two segments instead, so "a.b.tar.gz" gives
        /// "tar.gz". A name with no dot yields the whole name.
        /// </summary>
        private bool GetSelectedFileExtFromDialogFileName(string fileName)
        {
            if(string.IsNullOrWhiteSpace(fileName))
            {
                return false;
            }

            string fileExt = string.Empty;

            string[] strings = System.IO.Path.GetFileName(fileName).Split('.');
            int length = strings.Length;

            if(length <= 0)
            {
                return false;
            }

            bool isTwoLevelExtensionRequired = false;
            
            //Check if we need to be looking for a two leveled extension
            foreach (var entry in _Extensions)
            {
                //If multiple periods, we need to look atleast two levels
                if (entry.Value.Contains('.'))
                {
                    isTwoLevelExtensionRequired = true;
                }
            }

            fileExt = strings[length - 1];

            //Two Extension Strategy
            if (isTwoLevelExtensionRequired && length > 2)
            {
                fileExt = $"{strings[length-2]}.{fileExt}";
            }

            // A name ending in a dot, such as "report.", leaves an empty last segment and fails
            // here.
            if(string.IsNullOrWhiteSpace(fileExt))
            {
                return false;
            }

            SelectedFileExt = fileExt;

            return true;
        }

        /// <summary>
        /// Loads DefaultFilePath; the argument is ignored.
        /// </summary>
        private void LoadDefaultExecute(object arg)
        {
            LoadFromPath(DefaultFilePath);
        }

        private void LoadExecute(object arg)
        {
            Load();
        }

        private void RaiseFileLoaded(TDataModel dataModel)
        {
            if (FileLoaded != null)
            {
                // Subscribers receive null as the sender, while the other events pass this
                // handler.
                FileLoaded(null, dataModel);
            }
        }

        private void RaiseFileLoading(string path)
        {
            if (FileLoading != null)
            {
                FileLoading(this, path);
            }
        }

        private void RaiseFileSaved()
        {
            if (FileSaved != null)
            {
                FileSaved(this, FileName);
            }
        }

        /// <summary>
        /// Seeds the selection from DefaultExtension only when nothing is selected, so later
        /// default changes do not override an existing selection.
        /// </summary>
        private void SetSelectedFileExtIfEmpty()
        {
            if(!string.IsNullOrWhiteSpace(SelectedFileExt))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(DefaultExtension))
            {
                SelectedFileExt = "NONE";
            }

            SelectedFileExt = DefaultExtension;
        }

        /// <summary>
        /// Makes the first registered extension found in the name appear once, at the end. Example:
        /// "report.xml.xml" with key "xml" becomes "report.xml". The match is a substring test, and
        /// the first key in enumeration order wins. Only the file name is searched, not the folders.
        /// </summary>
        private string TrimDuplicateFileExtensions(string fileName)
        {
            if(string.IsNullOrWhiteSpace(fileName))
            {
                return fileName;
            }

            //If no extensions return
            if(_Extensions == null || !_Extensions.Any())
            {
                return fileName;
            }

            // LastIndexOfAny returns -1 when the path has no separator, and adding 1 makes the
            // whole string the name.
            int nameStart = fileName.LastIndexOfAny(new[] { '\\', '/' }) + 1;
            string folder = fileName.Substring(0, nameStart);
            string name = fileName.Substring(nameStart);

            bool contains = false;
            string foundExtension = "";
            foreach(var ext in _Extensions.Keys)
            {
                if(name.Contains(ext) )
                {
                    contains = true;
                    foundExtension = ext;
                    break;
                }
            }

            if(!contains)
            {
                return fileName;
            }

            if(string.IsNullOrWhiteSpace(foundExtension))
            {
                // A blank key matches every name through Contains, so the default extension is
                // used in its place.
                foundExtension = DefaultExtension;
            }

            string dot = "." + foundExtension;

            // Every ".key" is removed and one is appended. For example, "out\a.xml.xml" gives
            // "out\a.xml". A name such as "xmlnotes", which contains the key without a dot,
            // becomes "xmlnotes.xml".
            return folder + name.Replace(dot, "") + dot;
        }

        #region IDisposable

        ~BelradorFileHandler()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only drops the helper reference, and the flag makes repeat calls no-ops. The disposing
        /// argument does not change what happens.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                _SerializationHelper = null;
            }

            _Disposed = true;
        }

        #endregion

        #endregion Private Method(s)
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Belrador.Logging;
using Belrador.MVVM.Commands;
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models.Base;
using Belrador.MVVM.Modules.FileCommands;
using Belrador.MVVM.Utils.FileBackUp;
using Belrador.MVVM.Utils.Reflection;
using Belrador.MVVM.Utils.Serialization;

namespace Belrador.MVVM.ViewModels.Base
{
    /// <summary>
    /// TModel must have an Empty Public Constructor
    /// 
    /// </summary>
    public abstract class IOViewModelBase<TModel> 
        : ValidatableBindableBase, IDefaultFileViewModelBase, IFileViewModelBase, IFileCommands, IDisposable
        where TModel : class, new()
    {
        #region Public Delegates, Events

        public delegate void FileLoadedHandler(object sender, string fileName);
        public event FileLoadedHandler FileLoaded;

        public delegate void FileLoadingHandler(object sender, string fileName);
        public event FileLoadingHandler FileLoading;

        public delegate void FileSavedHandler(object sender, string fileName);
        public event FileSavedHandler FileSaved;

        public delegate void FileSavingHandler(object sender, string fileName);
        public event FileSavingHandler FileSaving;

        #endregion Public Delegates, Events

        public IOViewModelBase()
        {
            // Built from the runtime type, so each derived view model gets its own log. A type
            // named MainViewModel gives "MainViewModelErrorLog.txt". The DefaultFolder setter
            // later joins it to the folder.
            _ExceptionLogName = $"{GetType().Name}{"ErrorLog"}.txt";

            // We start with an empty File Name
            FileName = string.Empty;

            // we want FileSaveAt to be empty at startup
            FileSavedAt = string.Empty;

            // Assigned here because the property is get-only. The DefaultExtension and
            // DefaultSelectedExportFormat setters both read it, so it must exist before either
            // setter runs.
            Extensions = new Dictionary<string, string>();

            // Runs before any derived constructor, so derived types can add to the ignore list and
            // set up extensions on top of what is built here.
            Initialize();
        }


        /// <summary>
        /// Gets and Sets AutoBroadcastOnFileLoad.
        /// </summary>
        private bool _AutoBroadcastOnFileLoad = true;

        /// <summary>
        /// Extra file versions accepted besides CurrentVersion. Matching is exact and
        /// case-sensitive, so "1.0" and "1.00" are different versions.
        /// </summary>
        private List<string> _CompatibleVersions = new List<string>();
        private BelradorFileSerializationHelper<TModel> _SerializationHelper = new BelradorFileSerializationHelper<TModel>();
        
        /// <summary>
        /// Gets and Sets CheckFileVersionCompatibility.
        /// </summary>
        private bool _CheckFileVersionCompatibility;

        /// <summary>
        /// Gets whether this instance has been disposed or not.
        /// </summary>
        private bool _Disposed;

        /// <summary>
        /// Helper used to back up the default file.
        /// </summary>
        private FileBackUpHelper _FileBackUpHelper;

        #region Private Members

        /// <summary>
        /// Name of exception log file.
        /// </summary>
        private readonly string _ExceptionLogName;
        
        #endregion
        #region Public Members

        /// <summary>
        /// Gets and Sets CurrentVersion.
        /// This is a user defined version number. It is recommended
        /// to be used in Before Load and Before Save Events
        /// </summary>
        public string CurrentVersion { get; protected set; }

        /// <summary>
        /// Gets and sets ExceptionLogPath.
        /// </summary>
        private string _ExceptionLogPath;

        /// <summary>
        /// Gets and Sets ExportFormats.
        /// </summary>
        private Dictionary<string, string> Extensions { get; }

        /// <summary>
        /// Gets and Sets DefaultExtension.
        /// </summary>
        private string _DefaultExtension;

        /// <summary>
        /// Gets and Sets DefaultExtension.
        /// </summary>
        public string DefaultExtension
        {
            get { return _DefaultExtension; }
            protected set
            {
                // SetProperty returns true only when the value changed, so the map entry and the
                // backup helper are touched only on a real change.
                if (SetProperty(ref _DefaultExtension, value))
                {
                    // Either this setter or DefaultSelectedExportFormat may run first, and
                    // whichever runs second adds the DefaultExtension to format entry. An existing
                    // key is never overwritten.
                    if (!Extensions.ContainsKey(value)
                        && !string.IsNullOrEmpty(DefaultSelectedExportFormat))
                    {
                        Extensions.Add(value, DefaultSelectedExportFormat);
                    }

                    SetSelectedFileExtIfEmpty();
                    // The helper is built only once both DefaultFolder and DefaultExtension are
                    // set, so whichever of them is assigned last creates it.
                    CreateFileBackUpHelper();
                }
            }
        }

        /// <summary>
        /// Called when file load finishes.
        /// User must override to do any custom actions.
        /// </summary>
        protected virtual void OnFileLoaded()
        {
        }

        /// <summary>
        /// CreateFileBackUpHelper.
        /// </summary>
        private void CreateFileBackUpHelper()
        {
            // Once created, the helper keeps the path it was built with. Later changes to
            // DefaultFolder or DefaultExtension do not rebuild it.
            if (_FileBackUpHelper !=  null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(DefaultFolder))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(DefaultExtension))
            {
                return;
            }

            // The path is taken as it is now. With DefaultFolder "C:\Data\" and DefaultExtension
            // "cfg" it is "C:\Data\Default.cfg". The unreadable file is kept as "Default.cfg.Unreadable",
            // apart from the last good copy that a view model keeps as "Default.cfg.BackUp".
            _FileBackUpHelper = new FileBackUpHelper(DefaultFilePath, ".Unreadable");
        }

        /// <summary>
        /// Gets and Sets Backup the Default File prior to OVERWRITE.
        /// </summary>
        /// <returns>bool.</returns>
        private bool BackUpDefaultFile() => _FileBackUpHelper?.BackUp() ?? false;

        /// <summary>
        /// Has three outcomes. If the default file loads, returns true. If the file is missing or
        /// empty, the model defaults are written as a new default file and it returns false. If the
        /// file exists but fails to load, it is backed up, replaced with defaults, and it returns
        /// false. A false result therefore does not mean the model is unusable; FileErrorMessage
        /// tells the cases apart.
        /// </summary>
        public virtual bool LoadDefaultFile()
        {
            try
            {
                bool result = false;

                // A zero-length file counts as missing here, so it is regenerated rather than
                // loaded.
                if (DoesDefaultFileExist())
                {
                    result = LoadFromDefaultFilePath();
                }
                else
                {
                    // Default Load Failed, Create New Default File
                    SetModelDefaultValues();

                    // A failed write is turned into an exception so the catch below logs it and
                    // returns false.
                    if (!SaveToPath(DefaultFilePath))
                    {
                        //throw exception to output to catch and handle fatal erro
                        throw new Exception($"LoadDefaultFile: Save initial default file {DefaultFilePath} failed");
                    }

                    // Informational, but it goes through FileErrorMessage and the error log so
                    // callers can see that a new file was made.
                    FileErrorMessage = $"LoadDefaultFile: the initial default file {DefaultFilePath} was created.";
                    ExceptionLogger.WriteToFile(FileErrorMessage, _ExceptionLogPath, true, false, true);

                    return false;
                }

                // The backup happens before the overwrite so the unreadable file is kept. Its
                // result is ignored, so the save goes ahead even when no backup helper exists yet.
                if (!result)
                {
                    // Default Load Failed, Create New Default File
                    SetModelDefaultValues();

                    // back up old save
                    BackUpDefaultFile();

                    if (!SaveToPath(DefaultFilePath))
                    {
                        //throw exception to output to catch and handle fatal erro
                        throw new Exception($"LoadDefaultFile: Save new default file {DefaultFilePath} failed.");
                    }

                    FileErrorMessage = $"LoadDefaultFile: The old default file could not be loaded, a new default file {DefaultFilePath} was created.";
                    ExceptionLogger.WriteToFile(FileErrorMessage, _ExceptionLogPath, true, false, true);

                    return false;
                }


                // Fresh from Load SO set RequireSave to false
                RequireSave = false;

                return result;
            }
            catch (Exception ex)
            {
                // Every failure in this method ends here. Callers only see false and
                // FileErrorMessage.
                FileErrorMessage = ex.Message;

                ExceptionLogger.WriteToFile(ex, _ExceptionLogPath, true, true);
                System.Diagnostics.Trace.WriteLine(ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Gets and Sets DefaultFolder.
        /// </summary>
        private string _DefaultFolder;

        /// <summary>
        /// Gets and Sets DefaultFolder.
        /// </summary>
        public string DefaultFolder { 
            get { return _DefaultFolder; }
            // Paths are built by plain concatenation, so the value is expected to end with a
            // directory separator. "C:\Data\" gives "C:\Data\Default.cfg" and
            // "C:\Data\MainViewModelErrorLog.txt". No PropertyChanged is raised for this property.
            set
            {
                // Set Exception Log Path
                _ExceptionLogPath = value + _ExceptionLogName;
                
                _DefaultFolder = value;

                CreateFileBackUpHelper();

            }
        }

        /// <summary>
        /// Gets and Sets DefaultSelectedExportFormat.
        /// </summary>
        private string _DefaultSelectedExportFormat;

        /// <summary>
        /// Gets and Sets DefaultSelectedExportFormat.
        /// </summary>
        public string DefaultSelectedExportFormat
        {
            get { return _DefaultSelectedExportFormat; }
            set
            {
                // The entry is added only once DefaultExtension is known; otherwise the
                // DefaultExtension setter adds it later.
                if (SetProperty(ref _DefaultSelectedExportFormat, value))
                {
                    if (string.IsNullOrEmpty(DefaultExtension))
                    {
                        return;
                    }

                    if (!Extensions.ContainsKey(DefaultExtension)
                        && !string.IsNullOrEmpty(value))
                    {
                        Extensions.Add(DefaultExtension, value);
                    }
                }
            }
        }

        /// <summary>
        /// Shares the backing field with DefaultExtension and notifies under that name. Unlike
        /// DefaultExtension, it neither fills SelectedFileExt nor creates the backup helper.
        /// </summary>
        [Obsolete("Use DefaultExtension")]
        public string Extension
        {
            get { return _DefaultExtension; }
            protected set
            {
                if (SetProperty(ref _DefaultExtension, value, nameof(DefaultExtension)))
                {
                    if (!Extensions.ContainsKey(value)
                        && !string.IsNullOrEmpty(DefaultSelectedExportFormat))
                    {
                        Extensions.Add(value, DefaultSelectedExportFormat);
                    }
                }
            }
        }

        /// <summary>
        /// Gets and Sets ErrorMessage.
        /// </summary>
        private string _ErrorMessage;

        /// <summary>
        /// Gets and Sets ErrorMessage.
        /// </summary>
        public string FileErrorMessage
        {
            get { return _ErrorMessage; }
            protected set { SetProperty(ref _ErrorMessage, value); }
        }

        /// <summary>
        /// Gets and Sets FileName.
        /// </summary>
        private string _FileName;

        /// <summary>
        /// Gets and Sets FileName.
        /// </summary>
        public string FileName
        {
            get { return _FileName; }
            protected set
            {
                // ShortFileName is computed from FileName and has no field, so its change must be
                // raised here.
                if (SetProperty(ref _FileName, value))
                {
                    // Update ShortFileName
                    RaisePropertyChanged(nameof(ShortFileName));
                }
            }
        }

        /// <summary>
        /// Gets and Sets FileSavedAt.
        /// </summary>
        private string _FileSavedAt;

        /// <summary>
        /// Gets and Sets FileSavedAt.
        /// </summary>
        public string FileSavedAt
        {
            get { return _FileSavedAt; }
            protected set { SetProperty(ref _FileSavedAt, value); }
        }

        /// <summary>
        /// Gets and Sets IsFileLoaded.
        /// </summary>
        private bool _IsFileLoaded;

        /// <summary>
        /// Gets and Sets IsFileLoaded.
        /// </summary>
        public bool IsFileLoaded
        {
            // The setter is private and only LoadFromPath sets it, always to true. Once a file has
            // loaded, it stays true for the life of the instance.
            get { return _IsFileLoaded; }
            private set { SetProperty(ref _IsFileLoaded, value); }
        }

        /// <summary>
        /// Gets and Sets IsFileLoading.
        /// </summary>
        private bool _IsFileLoading;

        /// <summary>
        /// Gets and Sets IsFileLoading.
        /// </summary>
        public bool IsFileLoading
        {
            get { return _IsFileLoading; }
            protected set { SetProperty(ref _IsFileLoading, value); }
        }

        /// <summary>
        /// Gets and Sets IsRefreshing.
        /// </summary>
        public bool IsRefreshing { get; private set; }

        /// <summary>
        /// Gets and Sets LoadCommand.
        /// </summary>
        public BelradorCommand LoadCommand { get; private set; }

        /// <summary>
        /// Gets and Sets LoadDefaultCommand.
        /// </summary>
        public BelradorCommand LoadDefaultCommand { get; private set; }

        /// <summary>
        /// Gets and Sets PreventInvalidValuesOnFileLoad.
        /// </summary>
        private bool _PreventInvalidValuesOnFileLoad;

        /// <summary>
        /// Gets and Sets RequiredSaveIgnoreList.  We will add default ignore
        /// case to require save..  ie do not set require save when one of these
        /// properties has changed
        /// </summary>
        private List<string> _RequiredSaveIgnoreList;

        /// <summary>
        /// Gets and Sets RequiredSaveIgnoreList
        /// </summary>
        protected List<string> RequiredSaveIgnoreList
        {
            get
            {
                // Initialize already fills the field, so this branch only matters if the list is
                // read before Initialize runs.
                if (_RequiredSaveIgnoreList == null)
                {
                    _RequiredSaveIgnoreList = new List<string>();
                }

                return _RequiredSaveIgnoreList;
            }

        }

        /// <summary>
        /// Gets and Sets RequireSave.
        /// </summary>
        private bool _RequireSave;

        /// <summary>
        /// Gets and Sets RequireSave.
        /// </summary>
        public bool RequireSave 
        { 
            get
            {
                return _RequireSave;
            }
            set
            {
                SetProperty(ref _RequireSave, value);
            }
        }

        /// <summary>
        /// Gets and Sets RequireSaveMessage.
        /// </summary>
        private string _RequireSaveMessage;

        /// <summary>
        /// Gets and Sets RequireSaveMessage.
        /// </summary>
        public virtual string RequireSaveMessage
        {
            get { return _RequireSaveMessage; }
        }

        /// <summary>
        /// Gets and Sets SaveCommand.
        /// </summary>
        public BelradorCommand SaveCommand { get; private set; }

        /// <summary>
        /// Gets and Sets SaveDefaultCommand.
        /// </summary>
        public BelradorCommand SaveDefaultCommand { get; private set; }

        /// <summary>
        /// Gets and Sets SelectedExportFormat.
        /// </summary>
        [Obsolete("Use DefaultSelectedExportFormat")]
        public string SelectedExportFormat
        {
            // Shares the backing field with DefaultSelectedExportFormat and notifies under that
            // name.
            get { return _DefaultSelectedExportFormat; }
            set
            {
                if (SetProperty(ref _DefaultSelectedExportFormat, value, nameof(DefaultSelectedExportFormat)))
                {
                    if (!Extensions.ContainsKey(DefaultExtension)
                        && !string.IsNullOrEmpty(value))
                    {
                        Extensions.Add(DefaultExtension, value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets and Sets SelectedFileExt.
        /// </summary>
        private string _SelectedFileExt;

        /// <summary>
        /// Gets and Sets SelectedFileExt.
        /// </summary>
        public string SelectedFileExt
        {
            get { return _SelectedFileExt; }
            private set { SetProperty(ref _SelectedFileExt, value); }
        }

        /// <summary>
        /// Gets and Sets SelectedFileName.
        /// </summary>
        private string _SelectedFileName;

        /// <summary>
        /// Gets and Sets SelectedFileName.
        /// </summary>
        public string SelectedFileName
        {
            get { return _SelectedFileName; }
            private set { SetProperty(ref _SelectedFileName, value); }
        }

        /// <summary>
        /// Gets and Sets ShortFileName.
        /// </summary>
        public string ShortFileName
        {
            // Shows "File Not Loaded" when FileName is blank. If FileInfo rejects the path, the
            // error is logged and an empty string is returned.
            get
            {
                string shortFileName = "";


                if (string.IsNullOrWhiteSpace(FileName))
                {
                    shortFileName = "File Not Loaded";
                }
                else
                {
                    try
                    {
                        FileInfo fileInfo = new FileInfo(FileName);
                        shortFileName = fileInfo.Name;
                    }
                    catch (Exception ex)
                    {
                        ExceptionLogger.WriteToFile(ex, _ExceptionLogPath, true, false);
                    }
                }

                return shortFileName;
            }
        }

        protected virtual string DefaultFilePath
        {
            get
            {
                // DefaultExtension is given without a leading period because one is inserted here:
                // "C:\Data\" and "cfg" give "C:\Data\Default.cfg".
                return $"{_DefaultFolder}{"Default"}.{DefaultExtension}";
            }
        }

        /// <summary>
        /// Exposes the protected virtual path through the interface, so an override also changes
        /// what interface callers see.
        /// </summary>
        string IDefaultFileViewModelBase.DefaultFilePath => DefaultFilePath;

        #endregion

        #region Protected Members

        #region Abstract

        /// <summary>
        /// Function to clear the Table and Verifier lookup tables
        /// </summary>
        protected abstract void SetModelDefaultValues();

        #endregion

        /// <summary>
        /// Derived types own the storage. LoadFromPath replaces the whole object, so holding on to
        /// the old reference after a load keeps stale data.
        /// </summary>
        protected abstract TModel Model { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets and Sets AllowInvalidValues (deprecated).
        /// </summary>
        public void AllowInvalidValuesOnFileLoad()
        {
            // Only affects RefreshProperties, which runs after each load while auto broadcast is
            // on.
            _PreventInvalidValuesOnFileLoad = false;
        }

        /// <summary>
        /// Called when file load starts.
        /// User must override to do any custom actions.
        /// </summary>
        protected virtual void OnFileLoading() { }

        /// <summary>
        /// Gets and Sets LoadFromPath.
        /// 
        /// <param name="path">The path<see cref="string"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        public bool LoadFromPath(string path)
        {
            // These checks run before IsFileLoading is set, so a bad path raises no loading events
            // and calls no hooks.
            if (string.IsNullOrWhiteSpace(path))
            {
                FileErrorMessage = $"LoadFromPath: path cannot be null or empty.  Data Model Type is {typeof(TModel).Name}";
                ExceptionLogger.WriteToFile(FileErrorMessage, _ExceptionLogPath, true, false, true);
                return false;
            }

            if (!File.Exists(path))
            {
                FileErrorMessage = $"LoadFromPath: file does not exist at path {path}";
                ExceptionLogger.WriteToFile(FileErrorMessage, _ExceptionLogPath, true, false, true);
                return false;
            }

            // The order is: loading flag, OnFileLoading hook, FileLoading event, version check,
            // deserialize, Model, refresh, state flags, OnFileLoaded hook, FileLoaded event. An
            // exception at any step, including one from a handler, ends in the catch and returns
            // false.
            try
            {
                IsFileLoading = true;

                OnFileLoading();

                RaiseFileLoading(path);

                //check for version compatibilty
                if (_CheckFileVersionCompatibility)
                {
                    // Throws on an incompatible version before deserializing, so the current Model
                    // is left untouched.
                    CheckFileVersionCompatibility(path);
                }

                DeserializeResult<TModel> deserializeResult = _SerializationHelper.Deserialize(path);

                if (!deserializeResult.WasSuccessful)
                {
                    throw new Exception($"Deserialization Failed. Error: {deserializeResult.ErrorMessage}");
                }

                // Assigned before RefreshProperties so the notifications read the new values.
                Model = deserializeResult.DeserializedModel;
              
                if (_AutoBroadcastOnFileLoad)
                {
                    RefreshProperties();
                }

                // These are set only after the model is in place and refreshed. The view therefore
                // never shows the new FileName next to the old data.
                IsFileLoaded = true;

                RequireSave = false;
                FileSavedAt = "";
                FileName = path;

                // The override hook runs before outside subscribers of FileLoaded.
                OnFileLoaded();

                RaiseFileLoaded();

                return true;
            }
            catch (Exception ex)
            {
                FileErrorMessage = $"LoadFromPath {path} Error: {ex.Message}";

                ExceptionLogger.WriteToFile($"LoadFromPath: File Path is {path}", ex, _ExceptionLogPath, true, false);
                System.Diagnostics.Trace.WriteLine(FileErrorMessage);
                System.Diagnostics.Trace.WriteLine(ex.StackTrace);

                return false;
            }
            finally
            {
                // Cleared even on failure, so the flag never stays stuck on.
                IsFileLoading = false;
            }
        }

        /// <summary>
        /// Gets and Sets PreventInvalidValues.
        /// </summary>
        public void PreventInvalidValuesOnFileLoad()
        {
            _PreventInvalidValuesOnFileLoad = true;
        }

        /// <summary>
        /// Gets and Sets SaveToPath.
        /// 
        /// <param name="path">The path<see cref="string"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        public bool SaveToPath(string path)
        {

            // Blank paths and a null model are rejected without raising FileSaving.
            if (string.IsNullOrWhiteSpace(path))
            {
                FileErrorMessage = $"SaveToPath: path cannot be null or empty.  Data Model Type is {typeof(TModel).Name}";
                ExceptionLogger.WriteToFile(FileErrorMessage, _ExceptionLogPath, true, false, true);
                return false;
            }

            if (Model == null)
            {
                FileErrorMessage = $"SaveToPath: Could not save, data model is null.  Save path is {path}";
                ExceptionLogger.WriteToFile(FileErrorMessage, _ExceptionLogPath, true, false, true);
                return false;
            }

            // Registering "cfg" turns "C:\Data\a.cfg.cfg" into "C:\Data\a.cfg". Events, FileName
            // and the file on disk all use this trimmed path.
            string pathToSaveAs = TrimDuplicateFileExtensions(path);

            // Outside the try, so an exception from a FileSaving handler is not logged here and
            // reaches the caller.
            FileSaving?.Invoke(this, pathToSaveAs);
   
            bool saveSucceeded = false;

            try
            {
                // The version is stamped into the in-memory model before writing, so the model
                // carries CurrentVersion even when serialization then fails.
                UpdateModelToCurrentVersion();

                SerializeResult serializeResult = _SerializationHelper.Serialize(pathToSaveAs, Model);

                if (!serializeResult.WasSuccessful)
                {
                    throw new Exception($"Serialization Failed.  Was StreamWriter: {serializeResult.WasStreamWriterError}, Was Xml Serializer: {serializeResult.WasXmlSerializerError}, Error: {serializeResult.ErrorMessage}");
                }

                // State changes only after a successful write. On failure, FileName, RequireSave
                // and FileSavedAt keep their previous values.
                saveSucceeded = true;

                RequireSave = false;
                FileName = pathToSaveAs;
                FileSavedAt = $"File Saved. {DateTime.Now.ToShortTimeString()}";
            }
            catch (Exception ex)
            {
                ExceptionLogger.WriteToFile($"SaveToPath: File Path is {path}", ex, _ExceptionLogPath, true, false);
                FileErrorMessage = $"StreamWriter: {pathToSaveAs} Error: {ex.Message}";
                System.Diagnostics.Trace.WriteLine(FileErrorMessage);
                System.Diagnostics.Trace.WriteLine(ex.StackTrace);
            }

            // Raised outside the try, so a FileSaved handler's exception is not reported as a
            // failed save.
            if (saveSucceeded)
            {
                RaiseFileSaved();
            }

            return saveSucceeded;
        }

        /// <summary>
        /// Gets and Sets SaveToSelectedFilePath.
        /// 
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        public bool SaveToSelectedFilePath()
        {
            // The dialog preselects the filter matching SelectedFileExt. The Save command instead
            // always starts on the first filter.
            if (!CallSaveDialog())
            {
                return false;
            }

            return SaveToPath(SelectedFileName);
        }

        /// <summary>
        /// Gets and Sets SelectedFileExt.
        /// 
        /// <param name="selectedFileExt">The selectedFileExt<see cref="string"/>.</param>
        /// </summary>
        public void SetSelectedFileExt(string selectedFileExt)
        {
            SelectedFileExt = selectedFileExt;
        }

        #endregion #region Public

        #region Protected Methods

        /// <summary>
        /// AddCompatibleVersion.
        /// 
        /// <param name="version">The version<see cref="string"/>.</param>
        /// </summary>
        protected void AddCompatibleVersion(string version)
        {
            // Blank versions are ignored. Duplicates are skipped, so calling this repeatedly is
            // harmless.
            if (string.IsNullOrWhiteSpace(version))
            {
                return;
            }

            if (!_CompatibleVersions.Contains(version))
            {
                _CompatibleVersions.Add(version);
            }
        }

        /// <summary>
        /// The AddCompatibleVersions.
        /// 
        /// <param name="versions">The versions<see cref="IEnumerable{string}"/>.</param>
        /// </summary>
        protected void AddCompatibleVersions(IEnumerable<string> versions)
        {
            if (versions == null)
            {
                return;
            }

            foreach (string version in versions)
            {
                AddCompatibleVersion(version);
            }
        }

        /// <summary>
        /// The AddExportFormat.
        /// 
        /// <param name="extension">The extension<see cref="string"/>.</param>
        /// </summary>
        protected void AddExtensionAndExportFormat(string extension)
        {
            // The description is the extension itself: "xml" yields the filter "xml files
            // (*.xml)|*.xml". If the key already exists, the first description is kept.
            if (string.IsNullOrWhiteSpace(extension))
            {
                return;
            }

            if (Extensions.ContainsKey(extension))
            {
                return;
            }

            Extensions.Add(extension, extension);
        }

        /// <summary>
        /// The AddToIgnoreList.
        /// 
        /// <param name="propertyName">The propertyName<see cref="string"/>.</param>
        /// </summary>
        protected void AddToIgnoreList(string propertyName)
        {
            _RequiredSaveIgnoreList.Add(propertyName);
        }

        /// <summary>
        /// The CallLoadDialog.
        /// 
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        protected bool CallLoadDialog()
        {
            // Only picks a file and records its name and extension. Nothing is loaded here.
            OpenFileDialog loadDialog = new OpenFileDialog
            {
                DefaultExt = DefaultExtension,
                Filter = BuildFilter(),
                FilterIndex = GetExtensionIndex(),
                InitialDirectory = _DefaultFolder
            };

            if (loadDialog.ShowDialog() == DialogResult.OK)
            {
                // The extension is parsed before SelectedFileName is set. If parsing fails,
                // SelectedFileName keeps its previous value and false is returned.
                if (!GetSelectedFileExtFromDialogFileName(loadDialog.FileName))
                {
                    return false;
                }

                SelectedFileName = loadDialog.FileName;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets and Sets DisableAutoBroadcastOnFileLoad.
        /// </summary>
        protected void DisableAutoBroadcastOnFileLoad()
        {
            _AutoBroadcastOnFileLoad = false;
        }

        /// <summary>
        /// Gets and Sets DisableFileVersionCompatiblityChecking.
        /// </summary>
        protected void DisableFileVersionCompatiblityChecking()
        {
            _CheckFileVersionCompatibility = false;
        }

        /// <summary>
        /// Check for Default File Existance.
        /// </summary>
        protected bool DoesDefaultFileExist()
        {
            try
            {
                if (!File.Exists(DefaultFilePath))
                {
                    return false;
                }

                if (new FileInfo(DefaultFilePath).Length <= 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // The path is read again only to build the log message, with a placeholder when it
                // is blank.
                string localDefaultFilePath = DefaultFilePath;

                if (string.IsNullOrWhiteSpace(localDefaultFilePath))
                {
                    localDefaultFilePath = "Path is null or empty";
                }

                ExceptionLogger.WriteToFile($"DoesDefaultFileExist: Default File Path is {localDefaultFilePath}",
                    ex,
                    _ExceptionLogPath,
                    true,
                    false);
            }

            return false;
        }

        /// <summary>
        /// The EnableAutoBroadcastOnFileLoad.
        /// </summary>
        protected void EnableAutoBroadcastOnFileLoad()
        {
            _AutoBroadcastOnFileLoad = true;
        }

        /// <summary>
        /// Gets and Sets EnableFileVersionCompatiblityChecking.
        /// </summary>
        protected void EnableFileVersionCompatiblityChecking()
        {
            _CheckFileVersionCompatibility = true;
        }

        /// <summary>
        /// Gets and Sets LoadDefaultExecute.
        /// 
        /// <param name="arg">The arg<see cref="object"/>.</param>
        /// </summary>
        protected void LoadDefaultExecute(object arg)
        {
            // The result is ignored; failures are reported through FileErrorMessage and the log.
            LoadFromDefaultFilePath();
        }

        /// <summary>
        /// The LoadFromDefaultFilePath.
        /// </summary>
        protected bool LoadFromDefaultFilePath()
        {
            return LoadFromPath(DefaultFilePath);
        }

        /// <summary>
        /// Notify a refresh of model properties to UI
        /// </summary>
        protected void RefreshProperties()
        {
            // Raises PropertyChanged on this view model for each public property name of the
            // runtime model type. The view model is therefore expected to expose wrapper
            // properties with the same names.
            if (Model == null)
            {
                return;
            }

            // Already Refreshing
            if (IsRefreshing)
            {
                return;
            }

            // Set Going to Refresh
            IsRefreshing = true;

            // Disable invalid values allowance
            if(_PreventInvalidValuesOnFileLoad)
                PreventInvalidRangeValues();

            // When PreventInvalidValuesOnFileLoad was called, invalid-value display is switched
            // off before the notifications. AllowInvalidRangeValues then runs 500 ms later in a
            // continuation nobody waits on, whatever the flag. IsRefreshing is cleared straight
            // away, before that delay ends.
            try
            {
                IEnumerable<PropertyInfo> properties = ReflectionHelper.GetPublicProperties(Model.GetType());

                foreach (var info in properties)
                {
                    RaisePropertyChanged(info.Name);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.WriteToFile($"RefreshProperties: Data Model Type is {typeof(TModel).Name}", ex, _ExceptionLogPath, true, false);
                System.Diagnostics.Trace.WriteLine("IOViewModelBase.RefreshProperties() Exception");
                System.Diagnostics.Trace.WriteLine(ex.Message);
                System.Diagnostics.Trace.WriteLine(ex.StackTrace);
            }

            // ReAllow invalid values to  be shown
            Task.Delay(500).ContinueWith(_ => AllowInvalidRangeValues());

            // Done Refreshing
            IsRefreshing = false;
        }

        /// <summary>
        /// The RemoveExtensionAndExportFormat.
        /// 
        /// <param name="extension">The extension<see cref="string"/>.</param>
        /// </summary>
        protected void RemoveExtensionAndExportFormat(string extension)
        {
            if (string.IsNullOrWhiteSpace(extension))
            {
                return;
            }

            if (!Extensions.ContainsKey(extension))
            {
                return;
            }

            Extensions.Remove(extension);
        }

        /// <summary>
        /// The SaveDefaultExecute.
        /// 
        /// <param name="arg">The arg<see cref="object"/>.</param>
        /// </summary>
        protected void SaveDefaultExecute(object arg)
        {
            SaveToDefaultFile();
        }

        /// <summary>
        /// The SaveToDefaultFile.
        /// 
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        public bool SaveToDefaultFile()
        {
            return SaveToPath(DefaultFilePath);
        }

        /// <summary>
        /// The UpdateSaveCommandsCanExecute.
        /// 
        /// <param name="arg">The arg<see cref="object"/>.</param>
        /// </summary>
        protected void UpdateSaveCommandsCanExecute(object arg)
        {
            // Null checks cover calls made before Initialize has created the commands.
            if (SaveCommand != null)
            {
                SaveCommand.RaiseCanExecuteChanged();
            }

            if (SaveDefaultCommand != null)
            {
                SaveDefaultCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// BuildFilter.
        /// 
        /// <returns>The <see cref="string"/>.</returns>
        /// </summary>
        private string BuildFilter()
        {
            // With Extensions {cfg: "Config", xml: "xml"} the result is "Config files
            // (*.cfg)|*.cfg|xml files (*.xml)|*.xml|All files (*.*)|*.*". With an empty map it is
            // just the "All files" entry. GetExtensionIndex walks the same dictionary, so the
            // indices line up with this order.
            var filters = new List<string>();

            string filter = string.Empty;

            foreach (var exportFormatKeyValuePair in Extensions)
            {
                filters.Add($"{exportFormatKeyValuePair.Value} files (*.{exportFormatKeyValuePair.Key})|*.{exportFormatKeyValuePair.Key}");
            }
            
            foreach (var item in filters)
            {
                filter += $"{item}|";
            }

            filter += "All files (*.*)|*.*";

            return filter;
        }

        /// <summary>
        /// The GetSaveDialog.
        /// 
        /// <returns>The <see cref="SaveFileDialog"/>.</returns>
        /// </summary>
        protected SaveFileDialog GetSaveDialog()
        {
            return new SaveFileDialog
            {
                DefaultExt = DefaultExtension,
                Filter = BuildFilter(),
                FilterIndex = GetExtensionIndex(),
                InitialDirectory = DefaultFolder
            };
        }

        /// <summary>
        /// The CallSaveDialog.
        /// 
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        private bool CallSaveDialog()
        {
            SaveFileDialog saveDialog = new SaveFileDialog();

            saveDialog.DefaultExt = DefaultExtension;
            saveDialog.Filter = BuildFilter();
            saveDialog.FilterIndex = GetExtensionIndex();
            saveDialog.InitialDirectory = DefaultFolder;

            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                SelectedFileName = saveDialog.FileName;

                return true;
            }

            return false;
        }

        /// <summary>
        /// The CheckFileVersionCompatibility.
        /// 
        /// <param name="path">The path<see cref="string"/>.</param>
        /// </summary>
        private void CheckFileVersionCompatibility(string path)
        {
            // Reads only the version from the file. The full deserialize happens afterwards in
            // LoadFromPath.
            string fileVersion = _SerializationHelper.GetFileVersion(path);

            if (!GetIsFileVersionCompatibleWithCurrentVersion(fileVersion))
            {
                throw new Exception($"Current version {CurrentVersion} is incompatible with file version {fileVersion}");
            }
        }

        /// <summary>
        /// The GetExtensionIndex.
        /// 
        /// <returns>The <see cref="int"/>.</returns>
        /// </summary>
        private int GetExtensionIndex()
        {
            // Returns the 1-based position that FileDialog.FilterIndex expects, or 1 when no key
            // matches. Keys are compared with SelectedFileExt ignoring case: with keys "CFG" and
            // "XML" and SelectedFileExt "xml", the result is 2.
            int index = 0;

            foreach (var export in Extensions)
            {
                index++;

                if (export.Key.Equals(SelectedFileExt, StringComparison.OrdinalIgnoreCase))
                {
                    return index;
                }
            }

            return 1;
        }

        /// <summary>
        /// The GetIsFileVersionCompatibleWithCurrentVersion.
        /// 
        /// <param name="fileVersion">The fileVersion<see cref="string"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        private bool GetIsFileVersionCompatibleWithCurrentVersion(string fileVersion)
        {
            // A throwaway TModel is built just to test the interface, so its parameterless
            // constructor runs on every check.
            if (!(new TModel() is IVersionable))
            {
                return true;
            }
                
            // The rules apply in order. A model that is not IVersionable, or a blank
            // CurrentVersion, always passes. A blank file version always fails. Otherwise the file
            // version must equal CurrentVersion or be in the compatible list.
            if (string.IsNullOrWhiteSpace(CurrentVersion))
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(fileVersion))
            {
                return false;
            }

            if (fileVersion == CurrentVersion)
            {
                return true;
            }

            if (_CompatibleVersions.Contains(fileVersion))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// The GetSelectedFileExtInfoDialogFileName.
        /// 
        /// <param name="fileName">The fileName<see cref="string"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        private bool GetSelectedFileExtFromDialogFileName(string fileName)
        {
            // "C:\Data\a.cfg" gives "cfg". When any export format description, not key, contains a
            // period, the last two segments of the file name are joined, so "a.tar.gz" gives "tar.gz".
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return false;
            }

            string fileExt = string.Empty;
            var extensionParts = System.IO.Path.GetFileName(fileName).Split('.');
            int partsLength = extensionParts.Length;

            if (partsLength <= 0)
            {
                return false;
            }

            bool extHasPeriods = false;

            foreach (var exportFormat in Extensions)
            {
                if (exportFormat.Value.Contains('.'))
                {
                    extHasPeriods = true;
                }
            }

            fileExt = extensionParts[partsLength - 1];

            if (extHasPeriods
                && partsLength > 2)
            {
                fileExt = $"{extensionParts[partsLength - 2]}.{fileExt}";
            }

            if (string.IsNullOrWhiteSpace(fileExt))
            {
                return false;
            }

            SelectedFileExt = fileExt;

            return true;
        }

        /// <summary>
        /// Initialize Commands and Props
        /// </summary>
        private void Initialize()
        {
            // Fields are set directly so no change notifications fire during construction.
            _IsFileLoading = false;
            _RequireSaveMessage = "Save Required";
            
            // Seeded with bookkeeping properties and "Errors", so that changes to these never mark
            // the document as needing a save.
            _RequiredSaveIgnoreList = new List<string>();
            _RequiredSaveIgnoreList.Add(nameof(IsFileLoading));
            _RequiredSaveIgnoreList.Add(nameof(IsFileLoaded));
            _RequiredSaveIgnoreList.Add(nameof(FileName));
            _RequiredSaveIgnoreList.Add(nameof(Model));
            _RequiredSaveIgnoreList.Add(nameof(RequireSave));
            _RequiredSaveIgnoreList.Add(nameof(FileSavedAt));

            _RequiredSaveIgnoreList.Add("Errors");

            SaveCommand
                = new BelradorCommand(SaveExecute, SaveCanExecute, true);
            LoadCommand
                = new BelradorCommand(LoadExecute, LoadCanExecute, true);
            SaveDefaultCommand
                = new BelradorCommand(SaveDefaultExecute, SaveDefaultCanExecute, true);
            LoadDefaultCommand
                = new BelradorCommand(LoadDefaultExecute, LoadDefaultCanExecute, true);

            // Both save commands depend on HasErrors, so their availability must be re-queried
            // whenever validation errors change.
            this.ErrorsChanged += IOViewModelBase_ErrorsChanged;
        }

        private void IOViewModelBase_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            SaveCommand.RaiseCanExecuteChanged();
            SaveDefaultCommand.RaiseCanExecuteChanged();
        }


        /// <summary>
        /// The LoadFileFromDialog.
        /// 
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        public bool LoadFileFromDialog()
        {
            OpenFileDialog loadDialog = new OpenFileDialog();

            loadDialog.DefaultExt = DefaultExtension;
            loadDialog.Filter = BuildFilter();
            // Always starts on the first filter, unlike CallLoadDialog, which uses
            // SelectedFileExt. It loads the chosen file directly.
            loadDialog.FilterIndex = 1;
            loadDialog.InitialDirectory = _DefaultFolder;

            if (loadDialog.ShowDialog() == DialogResult.OK)
            {
                return LoadFromPath(loadDialog.FileName);
            }

            return false;
        }

        /// <summary>
        /// The LoadCanExecute.
        /// 
        /// <param name="arg">The arg<see cref="object"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        private bool LoadCanExecute(object arg)
        {
            return true;
        }

        /// <summary>
        /// The LoadDefaultCanExecute.
        /// 
        /// <param name="arg">The arg<see cref="object"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        private bool LoadDefaultCanExecute(object arg)
        {
            return true;
        }

        /// <summary>
        /// The LoadExecute.
        /// 
        /// <param name="arg">The arg<see cref="object"/>.</param>
        /// </summary>
        private void LoadExecute(object arg)
        {
            LoadFileFromDialog();
        }

        /// <summary>
        /// The RaiseFileLoaded.
        /// </summary>
        private void RaiseFileLoaded()
        {
            // LoadFromPath has already set FileName to the loaded path by the time this runs.
            FileLoaded?.Invoke(this, FileName);
        }

        /// <summary>
        /// The RaiseFileLoading.
        /// </summary>
        private void RaiseFileLoading(string path)
        {
            FileLoading?.Invoke(this, path);
        }

        /// <summary>
        /// The RaiseFileSaved.
        /// </summary>
        private void RaiseFileSaved()
        {
            // FileName here is the trimmed path actually written.
            FileSaved?.Invoke(this, FileName);
        }

        /// <summary>
        /// The Save.
        /// 
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        private bool Save()
        {
            // Used by SaveCommand. Always starts on the first filter and does not update
            // SelectedFileName.
            SaveFileDialog saveDialog = new SaveFileDialog();

            saveDialog.DefaultExt = DefaultExtension;
            saveDialog.Filter = BuildFilter();
            saveDialog.FilterIndex = 1;
            saveDialog.InitialDirectory = DefaultFolder;

            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                return SaveToPath(saveDialog.FileName);
            }

            return false;
        }

        /// <summary>
        /// The SaveCanExecute.
        /// 
        /// <param name="arg">The arg<see cref="object"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        private bool SaveCanExecute(object arg)
        {
            // Saving is blocked while validation errors exist; IOViewModelBase_ErrorsChanged
            // re-queries this.
            if(HasErrors)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The SaveDefaultCanExecute.
        /// 
        /// <param name="arg">The arg<see cref="object"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        /// </summary>
        private bool SaveDefaultCanExecute(object arg)
        {
            if (HasErrors)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The SaveExecute.
        /// 
        /// <param name="arg">The arg<see cref="object"/>.</param>
        /// </summary>
        private void SaveExecute(object arg)
        {
            Save();
        }

        /// <summary>
        /// Never replaces an extension that is already chosen. "NONE" marks that no
        /// DefaultExtension was set.
        /// </summary>
        private void SetSelectedFileExtIfEmpty()
        {
            if (!string.IsNullOrWhiteSpace(SelectedFileExt))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(DefaultExtension))
            {
                SelectedFileExt = "NONE";
                return;
            }

            SelectedFileExt = DefaultExtension;
        }

        /// <summary>
        /// Checks for duplicates extensions such
        /// as File.Ext.Ext and returns File.Ext
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string TrimDuplicateFileExtensions(string fileName)
        {
            
            // Only the file name (not the folders) is searched and trimmed; the first registered key
            // found anywhere in it is used, not just at the end.
            // Each period-separated part of that key is removed and the full key is appended once.
            // For example, the key "tar.gz" turns "a.tar.gz.tar.gz" into "a.tar.gz".
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return fileName;
            }

            if(Extensions == null || !Extensions.Any())
            {
                return fileName;
            }

            int nameStart = fileName.LastIndexOfAny(new[] { '\\', '/' }) + 1;
            string folder = fileName.Substring(0, nameStart);
            string name = fileName.Substring(nameStart);

            bool foundExtension = false;
            string foundExt = "";

            foreach (var ext in Extensions.Keys)
            {
                if (name.Contains(ext))
                {
                    foundExtension = true;
                    foundExt = ext;
                    break;

                }
            }

            //NO duplicate extnesions found
            if (!foundExtension)
            {
                return fileName;
            }

            //set to default
            if (string.IsNullOrWhiteSpace(foundExt))
            {
                // An empty key matches every name, and in that case DefaultExtension is used
                // instead.
                foundExt = DefaultExtension;
            }

            string extensionWithPeriod = $".{foundExt}";


            string fileNameUnchanged = name;

            //trim periods from found ext
            var extensionParts = foundExt.Split('.');

            //The extension has periods
            if(extensionParts.Length > 1)
            {
                //rid the exts from the file name
                foreach (var ext in extensionParts)
                {
                    fileNameUnchanged = fileNameUnchanged.Replace($".{ext}","");
                }
            }
            else
            {
                //rid the ext from the file name
                fileNameUnchanged =  name.Replace(extensionWithPeriod, "");
            }

            return $"{folder}{fileNameUnchanged}{extensionWithPeriod}";
        }

        /// <summary>
        /// UpdateModelToCurrentVersion.
        /// </summary>
        private void UpdateModelToCurrentVersion()
        {
            // Only IVersionable models are stamped, and only when CurrentVersion is set. Other
            // models are saved as they are.
            IVersionable versionableModel = Model as IVersionable;

            if (versionableModel != null
                && !string.IsNullOrWhiteSpace(CurrentVersion))
            {
                versionableModel.Version = CurrentVersion;
            }
        }

        #region Dispose logic
        /// <summary>
        /// Finalizes this instance.
        /// </summary>
        ~IOViewModelBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Performs the disposal logic for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs the disposal logic for this instance.
        /// </summary>
        /// <param name="disposing">
        /// Whether the instance is disposing (true) or being finalized (false).
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls do nothing. After disposal, load and save calls fail inside their try
            // blocks, are logged, and return false.
            if (_Disposed)
            {
                return;
            }

            _SerializationHelper = null;
           
            _Disposed = true;
        }
        #endregion
        #endregion
    }
}

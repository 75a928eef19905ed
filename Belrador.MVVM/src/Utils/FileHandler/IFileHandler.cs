namespace Belrador.MVVM.Utils.FileHandler
{
    /// <summary>Defines delegate to be used as the event handler for FileLoaded.</summary>
    public delegate void FileLoadedHandler<in TDataModel>(object sender, TDataModel dataModel);

    /// <summary>Defines delegate to be used as the event handler for FileLoading.</summary>
    public delegate void FileLoadingHandler(object sender, string fileName);

    /// <summary>Defines delegate to be used as the event handler for FileSaved.</summary>
    public delegate void FileSavedHandler(object sender, string fileName);

    /// <summary>Defines delegate to be used as the event handler for FileSaving.</summary>
    public delegate void FileSavingHandler(object sender, string fileName);

    /// <summary>Defines the base functionality comman to all FileHandlers.</summary>
    public interface IFileHandler<TDataModel>
    {
        /// <summary>
        /// FileLoading and FileSaving carry the file name before the work starts. FileLoaded hands
        /// over the loaded model, and FileSaved confirms the name once the write is done.
        /// </summary>
        event FileLoadedHandler<TDataModel> FileLoaded;
        event FileLoadingHandler FileLoading;
        event FileSavedHandler FileSaved;
        event FileSavingHandler FileSaving;
    }
}

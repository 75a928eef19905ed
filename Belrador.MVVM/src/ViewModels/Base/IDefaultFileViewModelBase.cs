namespace Belrador.MVVM.ViewModels.Base
{
    /// <summary>Defines the functionality of the DefaultFileViewModelBase</summary>
    public interface IDefaultFileViewModelBase
    {
        /// <summary>Gets the default file path for the ViewModel file.</summary>
        string DefaultFilePath { get; }

        /// <summary>Gets the DefaultFolder for the ViewModel file.</summary>
        string DefaultFolder { get; }

        /// <summary>Gets the extension to be used for the file.</summary>
        string DefaultExtension { get; }

        /// <summary>Load the ViewModel default when the SentryDefaultTempaltePath is set.
        /// If the default path is not set this method will fail and return false.</summary>
        bool LoadDefaultFile();

        /// <summary>Save the ViewModel default when the SentryDefaultTempaltePath is set.
        /// If the default path is not set this method will fail and return false.</summary>
        bool SaveToDefaultFile();
    }
}

namespace Belrador.MVVM.ViewModels
{
    /// <summary>
    /// The model type is covariant, so a view model for a derived model can be used where one for
    /// its base is expected.
    /// </summary>
    public interface IFileViewModel<out TModel>
    {
        /// <summary>Load the ViewModel using the templateFoleder default settings.</summary>
        bool LoadDefaultFile();

        /// <summary>Small templatePath management method that returns a ShallowClone of
        /// the underlying model from the ViewModel.</summary>
        TModel ShallowCloneOfUnderLyingModel();
    }
}

namespace Belrador.Common.Modules.FileHandler
{
    /// <summary>
    /// The load state of a file handler's payload.
    /// </summary>
    public interface IFileHandler
    {
        string FileErrorMessage { get; }

        bool IsPayloadLoaded { get; }
    }
}

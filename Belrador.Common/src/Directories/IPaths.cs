namespace Belrador.Common.Directories
{
    /// <summary>
    /// The directory layout of PathsBase. Every path ends with a backslash.
    /// </summary>
    public interface IPaths
    {
        string ApplicationData { get; }
        string Applications { get; }
        string Calibration { get; }
        string Configuration { get; }
        string Data { get; }
        string Database { get; }
        string Logs { get; }
        string Methods { get; }
        string Sequences { get; }
        string SmartLabs { get; }

        void CreateDirectories();
    }
}

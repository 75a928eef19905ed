namespace Belrador.MVVM.Interfaces
{
    /// <summary> An interface designed to establish a standard way for doing versioning of
    /// an object.
    /// <para/>One could use this to determine if a particular version is save compatible with
    /// another.</summary>
    public interface IVersionable
    {
        /// <summary>
        /// A version string lets a caller decide whether a saved copy is compatible with this one.
        /// </summary>
        string Version { get; set; }
    }
}

namespace Belrador.MVVM.Interfaces
{
    /// <summary> An interface designed to establish a standard way for doing a shalow clone of
    /// an object.</summary>
    public interface IShallowCloneable<T>
    {
        /// <summary>
        /// The copy can share child references with the original.
        /// </summary>
        T ShallowClone();
    }
}

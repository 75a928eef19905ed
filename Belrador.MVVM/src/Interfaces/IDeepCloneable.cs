namespace Belrador.MVVM.Interfaces
{
    /// <summary>Implements a deep clone mechanism on an object usually to be
    /// used recursively.</summary>
    public interface IDeepCloneable
    {
        /// <summary>
        /// A deep clone copies child objects too, so changing the clone leaves the original
        /// untouched.
        /// </summary>
        object DeepClone();
    }

    /// <summary>Implements a deep clone mechanism on an object usually to be
    /// used recursively.</summary>
    public interface IDeepCloneable<T>
    {
        T DeepClone();
    }
}

namespace Belrador.MVVM.Models
{
    /// <summary>Implements a Refresh method that can be used to reload various things.</summary>
    public interface IRefreshable
    {
        /// <summary>
        /// Reloads whatever the implementer caches; it takes no arguments.
        /// </summary>
        void Refresh();
    }
}

using Belrador.MVVM.Models.Base;

namespace Norlanex.Modules.DataLog.Models
{
    /// <summary>
    /// The data log entries, in the order they were added.
    /// </summary>
    public sealed class DataLogSequence : CollectionBase<DataLogItem>
    {
    }
}

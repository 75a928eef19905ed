using System.Linq;
using Belrador.Common.Modules.Sequence.Enums;

namespace Belrador.Common.Modules.Sequence.ViewModels
{
    public abstract partial class SequenceViewModelBase<TModel, TCollection, TItem>
    {
        /// <summary>
        /// Whether any row is queued or set to repeat, so a run has something to take.
        /// </summary>
        public bool GetHasQueuedOrRepeatItems()
        {
            return Model?.Collection?.Any(q => q.Status == SequenceStatus.Queue || q.Status == SequenceStatus.Repeat) ?? false;
        }
    }
}

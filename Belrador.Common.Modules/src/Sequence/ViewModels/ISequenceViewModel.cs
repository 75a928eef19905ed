/*
 * Exposes the rows a sequence view model shows, typed by TItem.
 */
using System.Collections.Generic;

namespace Belrador.Common.Modules.Sequence.ViewModels
{
    public interface ISequenceViewModel<TItem>
    {
        IEnumerable<TItem> Collection { get; }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace Belrador.Common.Modules.Override
{
    /// <summary>
    /// The override file's model: the list of override entries.
    /// </summary>
    public sealed class OverrideCollection
    {
        public List<OverrideItem> OverrideItems { get; set; } = new List<OverrideItem>();

        public void Add(OverrideItem item)
        {
            OverrideItems.Add(item);
        }

        public void Add(IEnumerable<OverrideItem> items)
        {
            OverrideItems.AddRange(items);
        }

        /// <summary>
        /// Removes the first entry equal to the item.
        /// </summary>
        public void Remove(OverrideItem item)
        {
            OverrideItems.Remove(item);
        }

        public void Remove(IEnumerable<OverrideItem> items)
        {
            items.ToList().ForEach(Remove);
        }
    }
}

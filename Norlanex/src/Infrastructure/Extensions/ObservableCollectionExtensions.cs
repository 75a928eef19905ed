using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Norlanex.Infrastructure.Extensions
{
    internal static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, in order, so each raises its own change notification.
        /// </summary>
        internal static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}

using System;
using Norlanex.Modules.LeakTest.Models;

namespace Norlanex.Modules.LeakTest.Process.Steps
{
    internal sealed partial class WaitAndRecordPressure
    {
        /// <summary>
        /// Adds one data point per recorded position to the run's items: a copy of the position's
        /// common values, latest pressure included, with the next id of that position and the time
        /// of storing.
        /// </summary>
        private void StoreLeakTestItems()
        {
            var timeStamp = DateTime.Now;

            foreach (var entry in _CommonLeakTestValuesByPosition)
            {
                _LastIdUsedByPosition.TryGetValue(entry.Key, out int lastId);
                _LastIdUsedByPosition[entry.Key] = ++lastId;

                Parameters.LeakTestItems.Add(new LeakTestItem(entry.Value) { Id = lastId, TimeStamp = timeStamp });
            }
        }
    }
}

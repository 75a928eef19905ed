/*
 * Supplies report data for the data log: GetData filters a model's collection by start time and
 * orders it, and GetHeaderData returns the model unchanged for header fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Norlanex.Modules.DataLog.Models
{
    [DataObject]
    class DataLogObjectDataSource
    {
        [DataObjectMethod(DataObjectMethodType.Select, false)]
        public List<DataLogItem> GetData(DataLogModel obj, string[] commandParams)
        {
            var retVal = new List<DataLogItem>();

            if (obj == null) return retVal;


            // commandParams must hold at least three entries; for "pdf,30,new", index 1 ("30")
            // sets the range to 30 days back and index 2 ("new") sorts newest first.
            var reportRange = 1; //7 or 30 days
            var reportSort = 2; //last at top or bottom
            DateTime? reportStart = null;

            // A range with neither "7" nor "30" leaves reportStart null, so no date filter is
            // applied.
            if (commandParams[reportRange].Contains("7"))
            {
                reportStart = DateTime.Now.AddDays(-7);
            }
            else if (commandParams[reportRange].Contains("30"))
            {
                reportStart = DateTime.Now.AddDays(-30);
            }

            var sortDesc = false;
            if (commandParams[reportSort].Contains("new"))
            {
                sortDesc = true;
            }

            // Items without a StartTime are kept only when no range is set.
            var dataLogs = obj
                .Collection
                .Where(q => !reportStart.HasValue ||
                            (q.StartTime.HasValue && q.StartTime >= reportStart.Value));

            // Null start times sort before all dates when ascending.
            var sortedLogs = sortDesc ?
                dataLogs.OrderByDescending(q => q.StartTime) :
                dataLogs.OrderBy(q => q.StartTime);

            retVal.AddRange(sortedLogs.ToList());

            return retVal;
        }
        [DataObjectMethod(DataObjectMethodType.Select, false)]
        public DataLogModel GetHeaderData(DataLogModel obj)
        {
            return obj;
        }
    }
}

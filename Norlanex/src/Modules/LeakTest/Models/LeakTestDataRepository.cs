/*
 * Rebuilds leak test records from the flat item store. Items are filtered, grouped by SeriesId
 * into series built from each item's ShallowClone, and those series are then grouped by TestId
 * into one LeakTestData per test. Each public query only chooses the item filter and then shares
 * the same two grouping passes. A null or empty store gives empty results.
 */
using System;
using Belrador.MVVM.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Norlanex.Modules.LeakTest.Models
{
    internal sealed class LeakTestDataRepository
    {
        /// <summary>
        /// May be null; every query checks for that and returns an empty list.
        /// </summary>
        private readonly LeakTestCollection _LeakTestDataStore;

        internal LeakTestDataRepository(LeakTestCollection leakTestCollection)
        {
            _LeakTestDataStore = leakTestCollection;
        }

        internal IList<LeakTestData> GetAll()
        {
            return CreateLeakTestDataList(GetAllLeakTestSeries());
        }

        internal IList<LeakTestData> GetAllAfterThisStartTime(DateTime startTime)
        {
            // The comparison is strict, so items whose TestStartTime equals startTime are left
            // out.
            return CreateLeakTestDataList(GetAllLeakTestSeriesAfterThisStartTime(startTime));
        }

        internal LeakTestData GetById(Guid testId)
        {
            // Never returns null: an unknown id gives a record with no series, Guid.Empty as its
            // id and the default name.
            LeakTestData leakTest = new LeakTestData(GetAllLeakTestSeriesByTestId(testId));

            return leakTest;
        }

        private IList<LeakTestData> CreateLeakTestDataList(IList<LeakTestSeries> leakTestSeriesData)
        {
            List<LeakTestData> leakTests = new List<LeakTestData>();

            if (!leakTestSeriesData.Any())
            {
                return leakTests;
            }

            // Series of the same test join one record. For example, series A and B of test X and
            // series C of test Y give two records.
            IEnumerable<IGrouping<Guid, LeakTestSeries>> groupedBys = leakTestSeriesData.GroupBy(q => q.TestId);

            if (!groupedBys.Any())
            {
                return leakTests;
            }

            groupedBys.ToList().ForEach(q =>
            {
                leakTests.Add(new LeakTestData(q));
            });

            return leakTests;
        }

        private IList<LeakTestSeries> CreateSeriesWithClonedItems(IEnumerable<IGrouping<Guid, LeakTestItem>> groupBySeries)
        {
            List<LeakTestSeries> series = new List<LeakTestSeries>();

            // Each SeriesId group becomes one LeakTestSeries built from the items' ShallowClone
            // results, not from the stored items.
            groupBySeries.ToList().ForEach(q =>
            {
                List<LeakTestItem> clonedItems = new List<LeakTestItem>();

                q.ToList().ForEach(x => clonedItems.Add(x.ShallowClone()));

                series.Add(new LeakTestSeries(clonedItems));
            });

            return series;
        }

        private IList<LeakTestSeries> GetAllLeakTestSeries()
        {
            if (_LeakTestDataStore == null || !_LeakTestDataStore.Any())
            {
                return new List<LeakTestSeries>();
            }

            // Every item joins the group of its SeriesId; no test or time filter is applied here.
            IEnumerable<IGrouping<Guid, LeakTestItem>> groupBySeries =
                _LeakTestDataStore.GroupBy(q => q.SeriesId);

            if (!groupBySeries.Any())
            {
                return new List<LeakTestSeries>();
            }

            return CreateSeriesWithClonedItems(groupBySeries);
        }

        private IList<LeakTestSeries> GetAllLeakTestSeriesAfterThisStartTime(DateTime startTime)
        {
            if (_LeakTestDataStore == null || !_LeakTestDataStore.Any())
            {
                return new List<LeakTestSeries>();
            }

            IEnumerable<IGrouping<Guid, LeakTestItem>> groupBySeries =
                _LeakTestDataStore.Where(q => q.TestStartTime > startTime).GroupBy(q => q.SeriesId);

            if (!groupBySeries.Any())
            {
                return new List<LeakTestSeries>();
            }

            return CreateSeriesWithClonedItems(groupBySeries);
        }

        private IList<LeakTestSeries> GetAllLeakTestSeriesByTestId(Guid testId)
        {
            if (_LeakTestDataStore == null || !_LeakTestDataStore.Any())
            {
                return new List<LeakTestSeries>();
            }

            // Filtering by TestId before grouping means each series holds only items of the
            // requested test.
            IEnumerable<IGrouping<Guid, LeakTestItem>> groupBySeries =
                _LeakTestDataStore.Where(q => q.TestId == testId).GroupBy(q => q.SeriesId);

            if (!groupBySeries.Any())
            {
                return new List<LeakTestSeries>();
            }

            return CreateSeriesWithClonedItems(groupBySeries);
        }
    }
}

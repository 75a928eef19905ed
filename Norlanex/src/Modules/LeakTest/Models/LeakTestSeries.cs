/*
 * Read-only summary of one test series built from its data points. The points are copied into a
 * private observable list that is exposed read-only, and the channel, test and series fields are
 * taken from the first point.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Norlanex.Infrastructure.Enums;
using Prism.Mvvm;

namespace Norlanex.Modules.LeakTest.Models
{
    public sealed class LeakTestSeries : BindableBase
    {
        #region Constructors

        public LeakTestSeries(IEnumerable<LeakTestItem> leakTestItems)
        {
            // Copying the input means later changes to the source sequence are not seen, and a
            // null sequence throws from the ObservableCollection constructor.
            _DataPoints = new ObservableCollection<LeakTestItem>(leakTestItems);

            LeakTestItem tmp = _DataPoints.FirstOrDefault();

            //
            // Need to unstack data included in collection of data.
            //
            if (tmp == null)
            {
                // With no points, placeholder names, empty Guids, channel One and the current time
                // are used.
                Channel = Channel.One;
                TestId = Guid.Empty;
                TestName = "No Test Name";
                TestStartTime = DateTime.Now;
                SeriesId = Guid.Empty;
                SeriesName = "No Series Name";
            }
            else
            {
                // Only the first point is read, and the header fields of later points are not
                // compared with it.
                Channel = tmp.Channel;
                TestId = tmp.TestId;
                TestName = tmp.TestName;
                TestStartTime = tmp.TestStartTime;
                SeriesId = tmp.SeriesId;
                SeriesName = tmp.SeriesName;
            }

            DataPoints = new ReadOnlyObservableCollection<LeakTestItem>(_DataPoints);
        }

        #endregion

        #region Properties

        private readonly ObservableCollection<LeakTestItem> _DataPoints;

        public ReadOnlyObservableCollection<LeakTestItem> DataPoints { get; }

        public Guid SeriesId { get; }

        public Channel Channel { get; }

        public string SeriesName { get; }

        public Guid TestId { get; }

        public string TestName { get; }

        public DateTime TestStartTime { get; }

        #endregion

        #region Methods

        internal void Clear()
        {
            // Clearing shows through DataPoints as an empty list, while the get-only header
            // properties keep their values.
            _DataPoints.Clear();
        }

        #endregion
    }
}

/*
 * Bundles the series of one leak test into a bindable record. Its channel, test id, name and start
 * time come from the first series, or from fixed defaults when there are none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlanex.Infrastructure.Enums;
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace Norlanex.Modules.LeakTest.Models
{
    public sealed class LeakTestData : BindableBase
    {
        private readonly ObservableCollection<LeakTestSeries> _Series;

        public LeakTestData(IEnumerable<LeakTestSeries> series)
        {
            _Series = new ObservableCollection<LeakTestSeries>(series);

            // Only the first series is read; the header is not checked against the other series.
            LeakTestSeries first = _Series.FirstOrDefault();

            if (first == null)
            {
                Channel = Channel.One;

                TestId = Guid.Empty;

                TestName = "No Test Name";

                // With no series, the start time is the moment this record was built.
                TestStartTime = DateTime.Now;
            }
            else
            {
                Channel = first.Channel;
                TestId = first.TestId;
                TestName = first.TestName;
                TestStartTime = first.TestStartTime;
            }

            // The read-only view wraps the same collection, so Clear empties what Series shows
            // while the header values stay as they are.
            Series = new ReadOnlyObservableCollection<LeakTestSeries>(_Series);
        }

        public ReadOnlyObservableCollection<LeakTestSeries> Series { get; }

        public Guid TestId { get; }

        public string TestName { get; }

        public Channel Channel { get; }

        public DateTime TestStartTime { get; }

        public void Clear()
        {
            _Series.Clear();
        }
    }
}

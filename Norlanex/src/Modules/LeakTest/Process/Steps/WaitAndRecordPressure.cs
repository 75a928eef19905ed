/*
 * Samples the pressure of every evacuated position on each tick until the configured test duration
 * has passed. It keeps one template item per position and passes the readings to
 * StoreLeakTestItems. The positions are fixed in the constructor from
 * Parameters.EvacuatedPositions, so that list must be complete before the step is created.
 */
using System;
using System.Collections.Generic;
using Belrador.Common.Modules.Navigation.Utils;
using Belrador.Common.Utils;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Core.Base;
using Norlanex.Modules.LeakTest.Models;

namespace Norlanex.Modules.LeakTest.Process.Steps
{
    internal sealed partial class WaitAndRecordPressure : LeakTestStepBase
    {
        /// <summary>
        /// Templates keyed by position; only their Pressure changes from tick to tick.
        /// </summary>
        private readonly Dictionary<ChannelPosition, LeakTestItem> _CommonLeakTestValuesByPosition = new Dictionary<ChannelPosition, LeakTestItem>();
        private readonly Dictionary<ChannelPosition, int> _LastIdUsedByPosition = new Dictionary<ChannelPosition, int>();
        /// <summary>
        /// Restarted in Start, so the duration counts from the step's start rather than from
        /// construction.
        /// </summary>
        private readonly BelradorStopwatch _LeakTestDurationTimer = new BelradorStopwatch();

        internal WaitAndRecordPressure(CoreChannelBase core, LeakTestParameters parameters)
            : base(core, parameters)
        {
            IsTimeOutEnabled = false;
            InitializeLeakTestPositionDictionaries();
        }

        protected override bool Start()
        {
            ClearStatusAndError();
            _LeakTestDurationTimer.Restart();
            return true;
        }

        protected override void Tick()
        {
            ClearExpiredStepError();

            // Recording comes before the duration check, so the last tick still adds a point. With
            // a 10-minute test, a tick at 10.02 minutes records and then stops.
            RecordLeakTestPressures();

            // With a LeakTestDurationMins of 0, the first tick records once and ends the step.
            if (_LeakTestDurationTimer.Elapsed.TotalMinutes < Parameters.LeakTestDurationMins)
            {
                SetStatus($@"Leak test running. {_LeakTestDurationTimer.Elapsed.TotalMinutes:N1} min elapsed. Test duration is ({Parameters.LeakTestDurationMins}) min");
            }
            else
            {
                StopTimer();
            }
        }

        protected override void OnErrorThrown(Exception ex)
        {
            base.OnErrorThrown(ex);
            SetStatus(ex.Message);
        }

        /// <summary>
        /// One template item per evacuated position: the run's channel, test and start time, and a
        /// series of its own named after the position. Each position's last id starts at 0.
        /// </summary>
        private void InitializeLeakTestPositionDictionaries()
        {
            foreach (var position in Parameters.EvacuatedPositions)
            {
                _CommonLeakTestValuesByPosition[position] = new LeakTestItem
                {
                    Channel = Channel,
                    Position = position,
                    TestId = Parameters.TestId,
                    TestName = Parameters.LeakTestName,
                    TestStartTime = Parameters.TestStartTime,
                    SeriesId = GlobalGuidPool.Instance.GetNextUniqueGuid(),
                    SeriesName = $"Position {position.GetDisplayName()}"
                };
                _LastIdUsedByPosition[position] = 0;
            }
        }

        /// <summary>
        /// Reads each position's pressure into its template, then stores a point per position, so
        /// every tick adds one point to each series.
        /// </summary>
        private void RecordLeakTestPressures()
        {
            foreach (var entry in _CommonLeakTestValuesByPosition)
            {
                // Each position is read by its own key, not by the channel's current position.
                entry.Value.Pressure = ChannelPressure.GetPressure(entry.Key);
            }

            StoreLeakTestItems();
        }
    }
}

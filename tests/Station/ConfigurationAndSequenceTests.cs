using System;
using System.Linq;
using System.Runtime.Serialization;
using Belrador.Common.Enums;
using Belrador.MVVM.Models.Base;
using BelradorFP.Enums;
using BelradorFP.Utils.TargetFlowRate;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Instruments;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.ViewModels.Channel;
using Norlanex.Modules.Sequence.Models;
using Xunit;

namespace Belrador.Tests.Station
{
    /// <summary>
    /// Configuration and Sequence jobs: the channel page's own update, and the sequence rows' rules
    /// under their view models (which need WPF).
    /// </summary>
    public class ConfigurationAndSequenceTests
    {
        [Fact]
        public void ChannelPageWorksOutTargetFlowRestrictorAndBallastFromTheChannelSetup()
        {
            // The page's setpoint comes from the end pressure at the flow professor's atmosphere, the
            // canister's volume and the duration; it recommends the restrictor that holds the
            // setpoint and asks for the ballast of the configured restrictor.
            // 6 L for an hour, ending 5 inHg below atmosphere (12.24 psia at sea level).
            Action<ChannelConfiguration> vacuum = q => { q.EndPressureTarget = EndPressureTargets.InHgBelowAtm; q.CustomTargetVacuumRemainingInHg = 5; };
            var seaLevel = Page(14.696, vacuum);
            Assert.Equal(6000 * (14.696 - 5 / 2.036021) / 14.696 / 60, seaLevel.Target, 6);
            Assert.Equal((RestrictorTypes.Coarse, BallastTypes.Bottle_100cc), (seaLevel.Recommended, seaLevel.Ballast));

            // Up a hill the same vacuum ends lower, so less is drawn; a psia target does not move.
            Assert.Equal(seaLevel.Target - 6000 * 2.696 / 14.696 / 60, Page(12, vacuum).Target, 6);
            Assert.Equal(seaLevel.Target, Page(12, q => { q.EndPressureTarget = EndPressureTargets.Psia; q.TargetEndPsia = 14.696 - 5 / 2.036021; }).Target, 6);

            // A custom canister over eight hours: the fine restrictor is recommended, the ballast
            // still follows the coarse one configured.
            var small = Page(14.696, q => { vacuum(q); q.SampleVolume = VolumeTypes.Custom; q.CustomSampleVolumeML = 1400; q.DefaultSampleDurationMins = 480; });
            Assert.Equal(seaLevel.Target * 1400 / 6000 / 8, small.Target, 6);
            Assert.Equal((RestrictorTypes.RestrictorFlow, BallastTypes.Bottle_100cc), (small.Recommended, small.Ballast));
        }

        [Fact]
        public void ValidatedRowsAreQueuedForARunAndDisabledRowsStayOut()
        {
            // An eight-position channel's rows, as SequenceCollection builds them.
            var setup = new ChannelConfig { NumberOfPositions = NumberOfPositions.Eight, MaxAllowedStartPsia = 15 };
            var rows = Enumerable.Range(1, 8).Select(q => SequenceItemFactory.CreateDefault(Channel.One, (ChannelPosition)q)).ToList();
            Action validate = () => rows.ForEach(q => q.Validate(setup.DefaultSampleDurationMins, setup.MaxAllowedStartPsia));

            var start = DateTime.Now.AddHours(2);
            rows[0].StartTime = start;
            // DisableToggleCommand "True" on position 3.
            if (rows[2].CanBeDisabled())
            {
                rows[2].SetDisabledState();
            }

            // SequenceValidator, every 5 s: a start time schedules the row, no start time waits
            // for a trigger; the default duration fills an empty one.
            validate();
            Assert.Equal((ChannelStatus.Scheduled, 60d, start.AddMinutes(60)), (rows[0].ChannelStatus, rows[0].DurationMinutes, rows[0].EndTime));
            Assert.Equal(ChannelStatus.Waiting, rows[1].ChannelStatus);
            Assert.Equal((ChannelStatus.Disabled, false, "Position Disabled"), (rows[2].ChannelStatus, rows[2].IsEnabled, rows[2].Notes));

            // RUN: SamplingProcess checks that a row can run, then queues all that can.
            Assert.Contains(rows, q => q.CanRun(false));
            rows.Where(q => q.CanRun(false)).ToList().ForEach(q => q.SetQueuedState());
            Assert.Equal(7, rows.Count(q => q.IsQueued()));
            Assert.Equal("Sample Queued - Scheduled by user", rows[0].Notes);
            Assert.Equal("Sample Queued - Start time auto schedule", rows[1].Notes);

            // Queued rows keep their place, locked from editing, and stay the sequence's to run:
            // once position 1 has sampled, six rows are left to complete.
            validate();
            Assert.All(rows.Where(q => q.IsQueued()), q => Assert.True(!q.IsEnabled && q.CanRun(false)));
            rows[0].SetCountDownState();
            rows[0].SetSamplingState();
            rows[0].SetCompletedState();
            Assert.Equal(6, rows.Count(q => q.CanRun(false) && q.IsQueued()));

            // Stopped: CleanUp resets the rows still queued, the next pass schedules them again,
            // and DisableToggleCommand "False" brings position 3 back.
            rows.Where(q => q.IsQueued()).ToList().ForEach(q => q.ResetChannelState());
            rows[2].RemoveDisabledState();
            validate();
            Assert.Equal(new[] { ChannelStatus.Completed, ChannelStatus.Waiting, ChannelStatus.Waiting }, rows.Take(3).Select(q => q.ChannelStatus).ToArray());
            Assert.All(rows.Skip(1), q => Assert.True(q.IsEnabled && q.ChannelStatus == ChannelStatus.Waiting));
        }

        [Fact]
        public void ValidationFlagsPassedStartsHighPressureAndLeavesRunningAndEndedRowsAlone()
        {
            var row = SequenceItemFactory.CreateDefault(Channel.One, ChannelPosition.Four);
            Action validate = () => row.Validate(60, 15);

            // A start time already passed is an error until it is moved on.
            row.StartTime = DateTime.Now.AddMinutes(-1);
            row.DurationMinutes = double.NaN;
            validate();
            Assert.Equal((ChannelStatus.Error, ChannelError.StartTimePassed, "Start time has passed, reschedule a new time"), (row.ChannelStatus, row.ChannelError, row.Notes));
            Assert.Equal(60, row.DurationMinutes);
            Assert.False(row.CanRun(false));
            row.StartTime = DateTime.Now.AddHours(1);
            validate();
            Assert.Equal((ChannelStatus.Scheduled, ChannelError.None), (row.ChannelStatus, row.ChannelError));

            // A canister above the start limit must be changed; the limit itself is allowed.
            row.Pressure = 15.01;
            validate();
            Assert.Equal((ChannelStatus.AttachCan, "Attach new canister or open canister valve"), (row.ChannelStatus, row.Notes));
            Assert.False(row.CanRun(false));
            row.Pressure = 15;
            validate();
            Assert.Equal(ChannelStatus.Scheduled, row.ChannelStatus);

            // A running row is neither validated nor disabled.
            row.SetCountDownState();
            row.StartTime = DateTime.Now.AddMinutes(-5);
            validate();
            Assert.Equal(ChannelStatus.CountDown, row.ChannelStatus);
            Assert.False(row.CanBeDisabled() || row.CanRun(true) || row.IsEnabled);

            // An ended row runs again only under continuous sampling.
            row.SetCompletedState();
            validate();
            Assert.Equal((ChannelStatus.Completed, "Sample completed successfully"), (row.ChannelStatus, row.Notes));
            Assert.False(row.CanRun(false));
            Assert.True(row.CanRun(true));
        }

        /// <summary>
        /// ChannelConfigurationViewModel's own updates, as its constructor runs them, on settings of
        /// 6 L, 60 min and the coarse restrictor, then as set up. The view model, the settings and
        /// the flow professor ask WPF for design mode when built, so they are given what is read.
        /// </summary>
        private static (double Target, RestrictorTypes Recommended, BallastTypes Ballast) Page(double atmPsia, Action<ChannelConfiguration> setup)
        {
            var settings = Uninitialized<ChannelConfiguration>();
            R.Set(settings, "_BindableValidator", new BindableValidator(settings));
            settings.SampleVolume = VolumeTypes.Canister6L;
            settings.DefaultSampleDurationMins = 60;
            settings.Restrictor = RestrictorTypes.Coarse;
            setup(settings);
            var flowProfessor = Uninitialized<E1900FlowProfessor>();
            flowProfessor.AtmospherePsia = atmPsia;
            var page = Uninitialized<ChannelConfigurationViewModel>();
            R.Set(page, "ChannelConfiguration", settings);
            R.Set(page, "_FlowProfessor", flowProfessor);
            R.Set(page, "_TargetFlowRateParameters", new TargetFlowRateParameters { SampleTempCelsius = 25 });
            R.Call(page, "UpdateTargetFlowRateParameters");
            R.Call(page, "UpdateRequiredBallast");
            return (page.CalibratedFlowRateSetpoint, R.Get<RestrictorTypes>(page, "_RecommendedRestrictorType"), page.RequiredBallast);
        }

        private static T Uninitialized<T>() => (T)FormatterServices.GetUninitializedObject(typeof(T));
    }
}

using System;
using System.Linq;
using System.Threading;
using BelradorFP.Enums;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Interfaces;
using Norlanex.Modules.DataLog.Models;
using Norlanex.Modules.Sequence.Models;
using Norlanex.Modules.SystemLog.Models;
using Xunit;

namespace Belrador.Tests.StationB
{
    /// <summary>
    /// Sampling's steps keep their run in SamplingParameters, whose FlowRateBenchmarksViewModel
    /// field makes Mono load PresentationFramework, so the steps cannot be built here. What they
    /// drive underneath is driven in their order: the channel core's sampling LED and
    /// channel-active output, the sample's DataLog entry (SampleDataLogHelper) and the sample states.
    /// </summary>
    public class SamplingTests
    {
        [Fact]
        public void ASampleRunWritesItsDataLogEntryAndSwitchesTheChannelOutputs()
        {
            var station = new Station(Station.NewFolder());
            var core = station.Core(Channel.One);
            var leds = (ILEDs)R.Get(station.Instrument1900, "LEDs");
            var outputs = R.Get(station.Instrument1900, "BinaryOuts");
            var start = DateTime.Now.AddMinutes(-31);
            var sample = new SequenceItem { Channel = Channel.One, Position = ChannelPosition.One, CanisterId = "C-17", Name = "North fence", DurationMinutes = 60, StartTime = start, Pressure = 2.346 };
            var entry = new DataLogItem();
            // SamplingProcess: a new entry, and the calibrated flow as the first average.
            var log = R.New("Infrastructure.Utils.SampleDataLogHelper", entry, sample, 50.0);

            // SetSampleAsActive.
            R.Call(log, "LoadInitialSamplingParameters", station.Config.CH1, 12.0, 50.0);
            sample.SetSamplingState();
            R.Set(core, "IsSamplingLEDOn", true);
            R.Set(core, "IsChannelActive", true);
            Assert.True(leds.IsCH1SamplingLightOn);
            Assert.False(leds.IsCH2SamplingLightOn);
            Assert.True(R.Get<bool>(outputs, "CH1ActiveOut"));
            Assert.False(R.Get<bool>(outputs, "CH2ActiveOut"));
            Assert.Equal(new object[] { start, 2.346, 60.0, 6000.0, 12.0, 50.0, RestrictorTypes.Coarse, Channel.One, ChannelPosition.One, "C-17", "North fence", 0 },
                new object[] { entry.StartTime, entry.StartPsia, entry.SampleDurationMinutes, entry.SampleVolumeML, entry.SampleTargetEndPsia, entry.SampleCalibratedFlowRate,
                    entry.Restrictor, entry.Channel, entry.Position, entry.CanisterId, entry.Name, entry.AdjustCount });

            // CheckMaxStartPsia, then MonitorSample past the midpoint (recorded once) and at the end.
            R.Call(log, "RecordStartPsia", 2.346);
            R.Call(log, "RecordMidPsia", 6.789);
            R.Call(log, "RecordMidPsia", 8.0);
            sample.SetEndTime(false);
            R.Call(log, "RecordEndTimeAndDuration", false);
            // SetSampleAsFinished, then ProcessSampleSubProcess's clean-up of a completed sample.
            R.Call(log, "RecordEndPsia", 11.006);
            R.Set(core, "IsSamplingLEDOn", false);
            R.Set(core, "IsChannelActive", false);
            sample.SetCompletedState();
            R.Call(log, "Cleanup");

            Assert.Equal(new object[] { 2.35, 6.79, 11.01, start.AddMinutes(60), TimeSpan.FromMinutes(60), ChannelStatus.Completed, 50.0 },
                new object[] { entry.StartPsia, entry.MidPsia, entry.EndPsia, entry.EndTime, entry.Duration, entry.ChannelState, R.Get(log, "AverageFlowRate") });
            Assert.Equal("Sample completed successfully", sample.Notes);
            Assert.False(leds.IsCH1SamplingLightOn);
            Assert.False(R.Get<bool>(outputs, "CH1ActiveOut"));
        }

        [Fact]
        public void AfterAPowerLossTheRunRestartsByItsTypeAndItsEntryCarriesOn()
        {
            // CoreChannelServices' restart check reads the system log the run left behind.
            SystemLogItem Log(SampleRunType type, bool wasSampling) => new SystemLogItem { Channel = Channel.One, LastSampleRunType = type, WasSampling = wasSampling };
            var runs = new[] { Log(SampleRunType.Sequence, true), Log(SampleRunType.SequenceStartAtSelectedItem, true), Log(SampleRunType.ContactClosedStart, true), Log(SampleRunType.Sequence, false) };
            var helpers = runs.Select(q => R.New("Infrastructure.Utils.RestartSampleHelper", q)).ToArray();
            Assert.False((bool)R.Call(helpers[0], "GetDoesSampleNeedToRestart"));

            // The restarted sample finds its entry: what was recorded stays, the flow statistics
            // go on from the stored minimum, maximum and average.
            var start = DateTime.Now.AddMinutes(-20);
            var entry = new DataLogItem { StartTime = start, StartPsia = 2.35, Name = "North fence", SampleDurationMinutes = 60, MinFlowRate = 48, MaxFlowRate = 53, AvgFlowRate = 50.5 };
            var sample = new SequenceItem { Channel = Channel.One, Position = ChannelPosition.One, Name = "Renamed", DurationMinutes = 60, StartTime = start, Pressure = 6.2 };
            var log = R.New("Infrastructure.Utils.SampleDataLogHelper", entry, sample, 50.0);
            R.Call(log, "LoadInitialSamplingParameters", new ChannelConfig { Channel = Channel.One }, 12.0, 50.0);
            Assert.Equal(new object[] { start, 2.35, "North fence", 50.5 }, new object[] { entry.StartTime, entry.StartPsia, entry.Name, R.Get(log, "AverageFlowRate") });

            // Aborted before its end: the clean-up ends the entry now.
            sample.SetAbortedState(true);
            R.Call(log, "Cleanup");
            Assert.Equal(ChannelStatus.Aborted, entry.ChannelState);
            Assert.InRange(entry.Duration.Value.TotalMinutes, 19.9, 20.5);

            Assert.True(SpinWait.SpinUntil(() => (bool)R.Call(helpers[0], "GetDoesSampleNeedToRestart"), 6000));
            Assert.Equal(new[] { true, true, false }, helpers.Skip(1).Select(q => (bool)R.Call(q, "GetDoesSampleNeedToRestart")));
            Assert.Equal(new[] { SampleRunType.RestartSequence, SampleRunType.RestartSequence, SampleRunType.RestartSingle },
                helpers.Take(3).Select(q => R.Get<SampleRunType>(q, "RestartType")).ToArray());
        }
    }
}

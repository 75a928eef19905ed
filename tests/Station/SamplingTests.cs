using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Belrador.Common.Utils;
using BelradorFP.Enums;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Interfaces;
using Norlanex.Modules.DataLog.Models;
using Norlanex.Modules.Sequence.Models;
using Norlanex.Modules.SystemLog.Models;
using Xunit;

namespace Belrador.Tests.Station
{
    /// <summary>
    /// Sampling's steps on the channel core: the sampling LED and channel-active output, the
    /// sample's DataLog entry (SampleDataLogHelper) and the sample states.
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
            var parameters = Parameters(station, sample, entry);
            var log = R.Get(parameters, "SampleDataLogHelper");

            // PrepareSampleSubProcess: SetSampleAsActive, then CheckMaxStartPsia at the canister's pressure.
            station.SetPsia(Channel.One, 2.346);
            Station.RunStep(Step(core, parameters, "SetSampleAsActive"), parameters);
            Assert.True(leds.IsCH1SamplingLightOn);
            Assert.False(leds.IsCH2SamplingLightOn);
            Assert.True(R.Get<bool>(outputs, "CH1ActiveOut"));
            Assert.False(R.Get<bool>(outputs, "CH2ActiveOut"));
            Assert.Equal(new object[] { start, 2.346, 60.0, 6000.0, 12.0, 50.0, RestrictorTypes.Coarse, Channel.One, ChannelPosition.One, "C-17", "North fence", 0 },
                new object[] { entry.StartTime, entry.StartPsia, entry.SampleDurationMinutes, entry.SampleVolumeML, entry.SampleTargetEndPsia, entry.SampleCalibratedFlowRate,
                    entry.Restrictor, entry.Channel, entry.Position, entry.CanisterId, entry.Name, entry.AdjustCount });
            Station.RunStep(Step(core, parameters, "CheckMaxStartPsia"), parameters);

            // MonitorSample reads the instrument's communication and flow output view models
            // (WPF's), so what it records is recorded here: past the midpoint (once), then the end.
            R.Call(log, "RecordMidPsia", 6.789);
            R.Call(log, "RecordMidPsia", 8.0);
            sample.SetEndTime(false);
            R.Call(log, "RecordEndTimeAndDuration", false);
            R.Set(parameters, "IsSampleCompleted", true);

            // ProcessSampleSubProcess: SetSampleAsFinished (its 5 s settle wait moved on), then its
            // clean-up of a completed sample.
            station.SetPsia(Channel.One, 11.006);
            var finish = Step(core, parameters, "SetSampleAsFinished");
            var finished = Task.Run(() => Station.RunStep(finish, parameters, true));
            var settle = R.Get<BelradorStopwatch>(finish, "_WaitTimer");
            Assert.True(SpinWait.SpinUntil(() => settle.IsRunning, 5000));
            R.Set(settle, "StartTime", settle.StartTime.Value.AddSeconds(-5));
            Assert.True(SpinWait.SpinUntil(() => finished.IsCompleted, 5000));
            R.Call(Bare("Modules.Sampling.Process.SubProcesses.ProcessSampleSubProcess"), "CleanUpSample", parameters);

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

        /// <summary>
        /// SamplingProcess's parameters: channel one, the sample, its entry (the calibrated 50 cc/min
        /// as first average), a 12 psia end target. The constructor stores the benchmarks' view model
        /// (WPF fields), so they are allocated bare, which Mono does only while no code has tried to
        /// load that view model.
        /// </summary>
        private static object Parameters(Station station, SequenceItem sample, DataLogItem entry)
        {
            var parameters = Bare("Modules.Sampling.Process.Parameters.SamplingParameters");
            foreach (var (name, value) in new (string, object)[]
            {
                ("Configuration", station.Config), ("Channel", Channel.One), ("ProcessStatusPublisher", station.Publisher(Channel.One, "SamplingProcess")),
                ("Sample", sample), ("SampleDataLogHelper", R.New("Infrastructure.Utils.SampleDataLogHelper", entry, sample, 50.0)), ("SystemLogItem", new SystemLogItem()),
                ("MotorStallDetector", R.New("Modules.Sampling.Models.MotorStall.MotorStallDetector", false)),
                ("SamplingDiagnosticData", Bare("Modules.Sampling.Models.Diagnostics.SamplingDiagnosticData")),
                ("SampleTargetEndPsia", 12.0), ("TargetFlowRate", 50.0)
            })
            {
                R.Set(parameters, name, value);
            }

            return parameters;
        }

        /// <summary>
        /// A sampling step on the channel core, ticking every 10 ms rather than 500.
        /// </summary>
        private static object Step(object core, object parameters, string name)
        {
            var step = R.New("Modules.Sampling.Process.Steps." + name, core, parameters);
            R.Get<System.Timers.Timer>(step, "Tmr").Interval = 10;
            return step;
        }

        private static object Bare(string type) => FormatterServices.GetUninitializedObject(R.T(type));
    }
}

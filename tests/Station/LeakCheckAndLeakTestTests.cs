using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Belrador.Common.Modules.Sequence.Enums;
using Belrador.Common.Modules.Timers;
using Belrador.MVVM.Models.Base;
using Belrador.SL2.Models.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.LeakCheck.Models;
using Norlanex.Modules.LeakCheck.ViewModels;
using Norlanex.Modules.LeakTest.Models;
using Norlanex.Modules.PositionSensorCalibration.Models;
using Xunit;

namespace Belrador.Tests.Station
{
    /// <summary>
    /// The leak check and leak test jobs of one channel. Their processes, view models and the
    /// configuration they read are WPF-bound when built (ProcessBase's busy view models, design-mode
    /// checks, the collections' WPF lock), so those are allocated without their constructors and
    /// given the parts their members read; steps run as the processes join them.
    /// </summary>
    public class LeakCheckAndLeakTestTests
    {
        [Fact]
        public void SelectedNewLeakCheckRowsAreQueuedCheckedAndGetTheirResults()
        {
            var station = new Station(Station.NewFolder(), config => config.LeakCheck.LeakCheckDurationMinutes = 0.005);
            var core = station.Core(Channel.One);
            var ch1 = LeakCheckItemFactory.CreateSinglePositionItem(Channel.One);
            var ch2 = LeakCheckItemFactory.CreateSinglePositionItem(Channel.Two);
            var viewModel = LeakCheckTable(ch1, ch2);

            // Ticked in the grid's select column.
            ch1.IsSelected = true;
            ch2.IsSelected = true;
            Assert.Equal(new[] { ch1, ch2 }, viewModel.SelectedItems);

            // CANISTER on channel 1 queues its new row only.
            var process = Uninitialized("Modules.LeakCheck.Process.LeakCheckProcess");
            R.Set(process, "Core", core);
            R.Set(process, "LeakCheckViewModel", viewModel);
            R.Call(process, "ConvertSelectedBlankItemsToQueued");
            Assert.Equal(new object[] { SequenceStatus.Queue, false, SequenceStatus.Waiting }, new object[] { ch1.Status, ch1.IsEnabled, ch2.Status });
            Assert.Equal(1, R.Call(viewModel, "ItemsToComplete", Channel.One));

            // RunLeakCheck checks it (its 10 s of stabilising moved on) and the row completes.
            var parameters = R.New("Modules.LeakCheck.Process.Parameters.LeakCheckParameters", station.Config, Channel.One, station.Publisher(Channel.One, "LeakCheckProcess"));
            R.Set(parameters, "LeakCheckItem", ch1);
            station.SetPsia(Channel.One, 3.2);
            var step = (TimerBase)R.New("Modules.LeakCheck.Process.Steps.RunLeakCheck", core, parameters);
            var run = Task.Run(() => step.DoWork());
            Assert.True(SpinWait.SpinUntil(() => ch1.Detail == "Pressure Stabilizing", 5000));
            R.Set(step, "TimerStartTime", DateTime.Now.AddSeconds(-10.5));
            Assert.True(Finished(run));
            R.Call(process, "SetLeakCheckItemCompleted", ch1);
            Assert.Equal(new object[] { "Pass", "Leak Check Complete", 3.2, 3.2, 0.0, SequenceStatus.Completed },
                new object[] { ch1.Result, ch1.Detail, ch1.StartPressure, ch1.EndPressure, ch1.LeakRatePsiPerMinute, ch1.Status });
            Assert.Equal(0, R.Call(viewModel, "ItemsToComplete", Channel.One));
        }

        [Fact]
        public void ClearTakesARowsLeakRateWithItsOtherResults()
        {
            var row = LeakCheckItemFactory.CreateSinglePositionItem(Channel.One);
            var viewModel = LeakCheckTable(row);

            // A row a run failed, ticked; CLEAR resets the selected rows.
            row.Result = "Fail";
            row.LeakRatePsiPerMinute = 0.8;
            row.IsSelected = true;
            R.Call(viewModel, "ClearExecute", (object)null);
            Assert.Equal(new object[] { "", 0.0, SequenceStatus.Undetermined }, new object[] { row.Result, row.LeakRatePsiPerMinute, row.Status });
        }

        [Fact]
        public void TwoSelectedPositionsOfAnEightPositionChannelAreEvacuatedAndEachKeepsItsPressureSeries()
        {
            var station = new Station(Station.NewFolder(), config =>
            {
                config.CH1.NumberOfPositions = NumberOfPositions.Eight;
                config.CH1.UsesPositionPressureSensors = true;
            });
            // The position sensors (counts of their 14.5 psia range): the channel's current
            // position, One, at atmosphere; the two tested positions under vacuum.
            var sensors = R.Get(station.Instrument1900, "PressureSensors");
            double Sensor(int position, int counts)
            {
                var sensor = (ICalibrationSetValue<double>)R.Get(sensors, $"Position{position}Pressure");
                sensor.SetValue(counts);
                return sensor.Value;
            }
            Sensor(1, 4096);
            var expected = new Dictionary<ChannelPosition, double> { [ChannelPosition.Two] = Sensor(2, 1100), [ChannelPosition.Five] = Sensor(5, 1300) };
            var core = station.Core(Channel.One);
            var pressure = R.New("Infrastructure.Models.ChannelPressure", station.EventAggregator, station.Instrument, Channel.One, true);
            R.Set(core, "ChannelPressure", pressure);
            R.Set(core, "Configuration", ConfigurationSub(station.Config));
            Assert.True(SpinWait.SpinUntil(() => R.Get<double>(pressure, "AtmospherePsia") > 0, 5000));

            // The process offers the valve's positions.
            var process = Uninitialized("Modules.LeakTest.Process.LeakTestProcess");
            var positions = new ObservableCollection<LeakTestSelectionItem>();
            R.Set(process, "Core", core);
            R.Set(process, "_LeakTestSelectionItems", positions);
            R.Call(process, "CreateLeakTestSelectionItems");
            Assert.Equal(Enumerable.Range(1, 8).Select(q => (ChannelPosition)q), positions.Select(q => q.Position));

            // As the run takes its selected positions, in ascending order, through
            // MoveToPositionAndEvacuateSubProcess (whose CS1200 and valve moves need the board)...
            var parameters = R.New("Modules.LeakTest.Process.LeakTestParameters", station.Config, Channel.One, station.Publisher(Channel.One, "LeakTestProcess"));
            R.Set(parameters, "LeakTestLog", new ObservableCollection<string>());
            R.Set(parameters, "LeakTestName", "Leak Test");
            R.Set(parameters, "LeakTestDurationMins", 0.02);
            R.Set(parameters, "TestStartTime", DateTime.Now);
            var log = R.Get<ObservableCollection<string>>(parameters, "LeakTestLog");
            foreach (var position in expected.Keys)
            {
                R.Set(parameters, "Position", position);
                // While the log's view reads it under the lock it was given, the step's lines wait.
                var lines = log.Count;
                Monitor.Enter(((ICollection)log).SyncRoot);
                var evacuation = Task.Run(() => ((TimerBase)R.New("Modules.LeakTest.Process.Steps.EvacuatePosition", core, parameters)).DoWork());
                Thread.Sleep(200);
                var waited = log.Count == lines;
                Monitor.Exit(((ICollection)log).SyncRoot);
                Assert.True(waited, "the step wrote to the log while its view read it");
                Assert.True(Finished(evacuation), $"position {position} was not seen evacuated");
                Assert.EndsWith($"Position {(int)position} Evacuation Finished", R.Get<ObservableCollection<string>>(parameters, "LeakTestLog").Last());
                Assert.False(station.FP1.IsValveOpen);
                R.Get<List<ChannelPosition>>(parameters, "EvacuatedPositions").Add(position);
            }

            // ...then records their pressures for the test's duration.
            Assert.True(((TimerBase)R.New("Modules.LeakTest.Process.Steps.WaitAndRecordPressure", core, parameters)).DoWork());
            var series = R.Get<List<LeakTestItem>>(parameters, "LeakTestItems").GroupBy(q => q.SeriesId).Select(q => q.ToList()).ToList();
            Assert.Equal(expected.Keys, series.Select(q => q[0].Position));
            foreach (var points in series)
            {
                var position = points[0].Position;
                Assert.True(points.Count >= 2);
                Assert.Equal(Enumerable.Range(1, points.Count), points.Select(q => q.Id));
                Assert.Equal(points.OrderBy(q => q.TimeStamp), points);
                Assert.All(points, q => Assert.Equal(
                    new object[] { Channel.One, position, expected[position], R.Get(parameters, "TestId"), "Leak Test", R.Get(parameters, "TestStartTime"), $"Position {(int)position}" },
                    new object[] { q.Channel, q.Position, q.Pressure, q.TestId, q.TestName, q.TestStartTime, q.SeriesName }));
            }
        }

        [Fact]
        public void ALeakTestThatFailsKeepsItsErrorAsTheStatus()
        {
            // A channel core whose configuration is missing: the run's parameters can't be built.
            var station = new Station(Station.NewFolder());
            var publisher = station.Publisher(Channel.One, "LeakTestProcess");
            var process = Uninitialized("Modules.LeakTest.Process.LeakTestProcess");
            R.Set(process, "Core", station.Core(Channel.One));
            R.Set(process, "ProcessStatusPublisher", publisher);

            R.Call(process, "PerformProcess", new object[] { null });
            Assert.NotEqual("Channel 1 Leak Test Completed", publisher.Status);
            Assert.Equal(R.Get<Exception>(process, "Exception")?.Message, publisher.Status);
        }

        [Fact]
        public void ADisabledChannelOffersNoLeakTestPositions()
        {
            // A saved one-channel configuration disables channel 2; CoreChannel still builds its
            // LeakTestProcess, whose constructor creates the selection items.
            var config = new Config { NumberOfChannels = NumberOfChannels.One };
            config.CH2.IsEnabled = false;
            var core = Uninitialized("Models.Core.CoreChannel");
            R.Set(core, "Channel", Channel.Two);
            R.Set(core, "Configuration", ConfigurationSub(config));
            var process = Uninitialized("Modules.LeakTest.Process.LeakTestProcess");
            var positions = new ObservableCollection<LeakTestSelectionItem>();
            R.Set(process, "Core", core);
            R.Set(process, "_LeakTestSelectionItems", positions);

            R.Call(process, "CreateLeakTestSelectionItems");
            Assert.Empty(positions);
        }

        [Fact]
        public void PositionSensorCalibrationWithTheToolOnOneSensorWaitsForTheTubingOnItsPosition()
        {
            var station = new Station(Station.NewFolder());
            var item = (PositionSensorCalibrationItem)R.New("Modules.PositionSensorCalibration.Models.PositionSensorCalibrationItem",
                ChannelPosition.Three, R.Get(R.Get(station.Instrument1900, "PressureSensors"), "Position3Pressure"));
            var process = Uninitialized("Modules.PositionSensorCalibration.Process.PositionSensorCalibrationProcess");
            R.Set(process, "Core", station.Core(Channel.One));
            R.Set(process, "SelectedItems", new ObservableCollection<PositionSensorCalibrationItem> { item });
            var log = new ObservableCollection<string>();
            var parameters = R.New("Modules.PositionSensorCalibration.Process.PositionSensorCalibrationParameters", station.Config, station.Publisher(Channel.One, "PositionSensorCalibrationProcess"), log);

            // The tool ticked and one sensor: the run goes on to wait for the tubing on position 3
            // (that sub-process is WPF-bound when built, so under Mono the run stops there).
            Record.Exception(() => R.Call(process, "PerformPositionSensorCalibrationWithCalibrationTool", parameters));
            Assert.Equal(new object[] { ChannelPosition.Three, "3", "Starting Calibration of Position 3 Sensor" },
                new object[] { R.Get(parameters, "Position"), R.Get(parameters, "RotaryValveTargetPosition"), log.Last() });

            // The sensor's summary line tells a run that stopped before its end from a successful one.
            Assert.StartsWith("Position 3 Calibration Aborted - ", item.ToString());
        }

        /// <summary>
        /// The leak check table's view model over its rows as the table builds them (Waiting);
        /// CollectionBase.Add takes WPF's lock, so they go in through ObservableCollection's Add.
        /// </summary>
        private static LeakCheckViewModel LeakCheckTable(params LeakCheckItem[] items)
        {
            var rows = new LeakCheckCollection();
            var model = Uninitialized<LeakCheckModel>();
            R.Set(model, "Collection", rows);
            var viewModel = Uninitialized<LeakCheckViewModel>();
            R.Set(viewModel, "SelectedItems", new ObservableCollection<LeakCheckItem>());
            R.Set(viewModel, "Model", model);
            foreach (var item in items) { ((Collection<LeakCheckItem>)rows).Add(item); }
            return viewModel;
        }

        private static bool Finished(Task<bool> run) => run.Wait(5000) && run.Result;

        private static T Uninitialized<T>() => (T)FormatterServices.GetUninitializedObject(typeof(T));

        private static object Uninitialized(string type) => FormatterServices.GetUninitializedObject(R.T(type));

        /// <summary>
        /// CoreChannel's ConfigurationSub over the channels' settings that the processes read: each
        /// channel's ChannelConfiguration (which asks WPF for design mode when built) holds its
        /// channel, number of positions and whether it is enabled.
        /// </summary>
        private static object ConfigurationSub(Config config)
        {
            object ChannelSub(ChannelConfig channel)
            {
                var settings = Uninitialized<ChannelConfiguration>();
                R.Set(settings, "_Channel", channel.Channel);
                R.Set(settings, "_NumberOfPositions", channel.NumberOfPositions);
                R.Set(settings, "_IsEnabled", channel.IsEnabled);
                var sub = Uninitialized("Modules.Configuration.ViewModels.Channel.ChannelConfigurationSub");
                R.Set(sub, "_DataModelWrapper", new DataModelSubscriptionWrapper<ChannelConfiguration>(settings));
                return sub;
            }

            var configuration = Uninitialized("Modules.Configuration.ViewModels.ConfigurationSub");
            R.Set(configuration, "_Channel1ConfigurationSub", ChannelSub(config.CH1));
            R.Set(configuration, "_Channel2ConfigurationSub", ChannelSub(config.CH2));
            R.Set(configuration, "_LeakCheckConfigurationSub", Uninitialized("Modules.Configuration.ViewModels.LeakCheck.LeakCheckConfigurationSub"));
            return configuration;
        }
    }
}

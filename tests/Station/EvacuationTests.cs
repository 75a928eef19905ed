using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belrador.Common.Modules.Timers;
using BelradorFP.Modules.RX63N;
using Norlanex.Infrastructure.Enums;
using Xunit;

namespace Belrador.Tests.Station
{
    /// <summary>
    /// The position sensor calibration's evacuation step (CS1200 calibration's EvacuateCS1200 keeps
    /// its run in CS1200CalibrationParameters, whose constructor needs WPF; the leak test's is run with
    /// the leak test). It gives EvacuateCS1200Helper the vacuum in inHg against its 20 inHg target.
    /// </summary>
    [Collection("Working directory")]
    public class EvacuationTests
    {
        [Fact]
        public void SensorCalibrationEvacuatesToTwentyInchesOfMercuryAndClosesTheValve()
        {
            var folder = Station.NewFolder();
            var previous = Directory.GetCurrentDirectory();
            try
            {
                // Paths.Current.Logs, as Mono maps it (MONO_IOMAP=all): under the working folder.
                Directory.SetCurrentDirectory(folder);
                Directory.CreateDirectory(Path.Combine(folder, "C:/SmartLabs/Data/1900/Logs"));
                var station = new Station(folder);
                var core = station.Core(Channel.One);
                var board = (RX63NController)station.FP1;
                var sensorLog = new ObservableCollection<string>();
                var calibration = R.New("Modules.PositionSensorCalibration.Process.PositionSensorCalibrationParameters", station.Config, station.Publisher(Channel.One, "PositionSensorCalibrationProcess"), sensorLog);

                // 21.4 inHg (10.5 psi below 14.7 psia): the first attempt succeeds, which it would
                // not if the step passed the vacuum in psi.
                station.SetPsia(Channel.One, Station.ATMOSPHERE - 10.5);
                Assert.True(SpinWait.SpinUntil(() => { station.FP1.Refresh(); return R.Get<double>(R.Get(core, "ChannelPressure"), "InHgVacuum") < -21; }, 2000));
                Assert.True(Evacuate(R.New("Modules.PositionSensorCalibration.Process.Steps.EvacuatePosition", core, calibration)));
                Assert.False(board.IsValveOpen);
                Assert.DoesNotContain(sensorLog, q => q.Contains("failed"));
                Assert.Equal("Evacuation Finished", sensorLog.Last());
                var file = Directory.GetFiles(folder, "*PositionSensorCalibrationLog.txt", SearchOption.AllDirectories).Single();
                Assert.EndsWith("Evacuation Finished", File.ReadAllLines(file).Last());

                // After four failed attempts the fifth still runs until the vacuum comes.
                var fifth = R.New("Modules.PositionSensorCalibration.Process.Steps.EvacuatePosition", core, calibration);
                R.Set(fifth, "_EvacuationAttempts", 4);
                station.SetPsia(Channel.One, Station.ATMOSPHERE);
                station.FP1.Refresh();
                var run = Task.Run(() => ((TimerBase)fifth).DoWork());
                Assert.True(SpinWait.SpinUntil(() => R.Get<bool>(fifth, "_IsEvacuationStarted"), 2000));
                Thread.Sleep(1500);
                station.SetPsia(Channel.One, Station.ATMOSPHERE - 10.5);
                Assert.True(SpinWait.SpinUntil(() => { station.FP1.Refresh(); return run.IsCompleted; }, 5000));
                Assert.True(run.Result);
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }

        private static bool Evacuate(object step)
        {
            var run = Task.Run(() => ((TimerBase)step).DoWork());
            Assert.True(run.Wait(5000), "the evacuation did not see the vacuum");
            return run.Result;
        }
    }
}

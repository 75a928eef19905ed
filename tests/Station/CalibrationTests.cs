/*
 * Drives FP1 of a Station built in a new folder, the CS1200 move and the position-adjustment
 * helper, and checks the step positions, motor position and parameters they leave. Each test sets
 * the step log's position directly before a call, because the moves and projections start from
 * that position. Benchmarks gives one shared table of flow-rate benchmarks. Projection wraps that
 * table with a measured flow and a current position into adjustment data. Project runs the
 * flow-rate projection on that data from 2000 steps and returns the projected position, or null
 * when there is none.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BelradorFP.Enums;
using BelradorFP.Modules.RX63N;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Modules.FlowRateBenchmarks.Models;
using Xunit;

namespace Belrador.Tests.Station
{
    public class CalibrationTests
    {
        [Fact]
        public void TheCalibratedAndAdjustedPositionsStayWithinTheRange()
        {
            // The step log stops at the configured maximum (30000) and at 0.
            var station = new Station(Station.NewFolder());
            var fp = station.FP1;
            // 40000 is above the 30000 maximum, so the calibrated position is clamped. Reading it
            // back through StepLog1 shows that the board writes into that log.
            fp.SetPositionAsCalibrated(40000);
            Assert.Equal(30000, station.StepLog1.CalibratedStepPosition);
            fp.SetPositionAsCalibrated(-5);
            Assert.Equal(0, fp.CalibratedStepPosition);
            // Adjusting the current position past the maximum clamps it as well. The grab-sample
            // position then sits 1000 steps below it, at 29000.
            R.Call(fp, "AdjustCurrentStepPosition", 31000);
            Assert.Equal(30000, fp.CurrentStepPosition);
            Assert.Equal(29000, fp.GrabSamplePosition);
        }

        [Fact]
        public void TheCS1200MovesToItsNamedPositionsAndRefusesANegativeLog()
        {
            // MoveCS1200ToPosition works out direction and steps, AdjustCS1200 spins the motor;
            // sampling, calibration, leak checks and tests join them so (here over a leak test's run).
            var station = new Station(Station.NewFolder());
            // MoveCS1200 reads and writes the core and the leak-test parameters. The parameters
            // carry the steps moved, the steps still to move, the next direction and the cancel
            // flag checked below.
            var core = station.Core(Channel.One);
            var board = (RX63NController)station.FP1;
            var parameters = R.New("Modules.LeakTest.Process.LeakTestParameters", station.Config, Channel.One, station.Publisher(Channel.One, "LeakTestProcess"));
            var resets = new ConcurrentQueue<string>();
            // Each move publishes a reset of the positive-off verification with its channel
            // filter, so collecting the filters counts the moves that reached that point.
            station.EventAggregator.GetEvent<ResetPositiveOffVerificationEvent>().Subscribe(e => resets.Enqueue(e.Filter));
            station.StepLog1.CurrentStepPosition = 9900;

            // From 9900 to the calibrated 10000 is 100 steps in the Open direction, with none left
            // to move, and the motor ends at 100.
            Station.MoveCS1200(core, parameters, CS1200Positions.Calibrated);
            Assert.Equal(new object[] { 10000, 100, 0, CS1200SpinDirections.Open, 100 },
                new object[] { station.FP1.CurrentStepPosition, R.Get(parameters, "LastCS1200StepsMoved"), R.Get(parameters, "CS1200StepsToMove"), R.Get(parameters, "NextMoveDirection"), board.MotorPosition });
            station.StepLog1.CurrentStepPosition = 2150;
            // From 2150 down to the positive-off 2000 is a Close move of 150 steps, so the motor
            // goes from 100 to -50.
            Station.MoveCS1200(core, parameters, CS1200Positions.PositiveOff);
            Assert.Equal(new object[] { 2000, CS1200SpinDirections.Close, -50 }, new object[] { station.FP1.CurrentStepPosition, R.Get(parameters, "NextMoveDirection"), board.MotorPosition });
            // Two moves gave two resets, each with the filter "1" of channel one.
            Assert.Equal(new[] { "1", "1" }, resets);
            Assert.False(R.Get<bool>(parameters, "IsCancelled"));

            // A negative logged position is not trusted: the run is cancelled before the motor moves.
            station.StepLog1.CurrentStepPosition = -5;
            Station.MoveCS1200(core, parameters, CS1200Positions.Calibrated);
            Assert.True(R.Get<bool>(parameters, "IsCancelled"));
            // Neither the logged position nor the motor changes, so the cancel comes before any
            // step is taken.
            Assert.Equal(-5, station.FP1.CurrentStepPosition);
            Assert.Equal(-50, board.MotorPosition);
        }

        [Fact]
        public void CalibratedStepPositionIsFoundBetweenTheBenchmarksOfTheChannelAndRestrictor()
        {
            // FindCalibratedStepPosition: the calibrated flow (50 cc/min) between the channel's
            // coarse benchmarks of 20 cc/min at 5000 and 60 cc/min at 9000 steps.
            var station = new Station(Station.NewFolder());
            var benchmarks = Benchmarks();
            station.StepLog1.CurrentStepPosition = 2000;
            // The calibrated flow of 50 lies 30 of the 40 cc/min between the 20 and 60 benchmarks,
            // so the projection is 5000 + 30 / 40 × 4000 = 8000 steps.
            var data = Projection(station, benchmarks, station.Config.CH1.CalibratedFlowRateCCMin, station.FP1.CurrentStepPosition);
            R.Call("Infrastructure.Utils.PositionAdjustment.CurrentPositionAdjustmentHelper", "SetProjectedPositionForFlowRate", data);
            // The projected position is stored as the calibrated one. Value would throw if no
            // position had been found.
            station.FP1.SetPositionAsCalibrated(R.Get<int?>(data, "ProjectedPosition").Value);
            Assert.Equal(8000, station.StepLog1.CalibratedStepPosition);

            // MonitorSample measures 50 cc/min near 8000: within 1 %, no adjustment; at 9000 it is.
            var near = Projection(station, benchmarks, 50, 8050);
            // The flow is the same 50 cc/min in both calls, so only the current position decides
            // the outcome. 8050 is within 1 % of the projected 8000, so nothing is set. 9000 is
            // 1000 steps off, so the 8000 projection is kept.
            R.Call("Infrastructure.Utils.PositionAdjustment.CurrentPositionAdjustmentHelper", "SetProjectedPositionIfNecessary", near);
            Assert.Null(R.Get<int?>(near, "ProjectedPosition"));
            var far = Projection(station, benchmarks, 50, 9000);
            R.Call("Infrastructure.Utils.PositionAdjustment.CurrentPositionAdjustmentHelper", "SetProjectedPositionIfNecessary", far);
            Assert.Equal(8000, R.Get<int?>(far, "ProjectedPosition"));
        }

        [Fact]
        public void ProjectionOutsideTheBenchmarksFallsBackToNoFlowPositiveOffOrMaximum()
        {
            var station = new Station(Station.NewFolder());
            var benchmarks = Benchmarks();
            // A flow of 0 gives 3000, the higher of the two no-flow benchmarks. A flow of 20 lands
            // exactly on its benchmark. A flow of 150 is above the highest benchmark, 100 at
            // 12000, so the maximum 30000 is used. A flow of 10 interpolates between 0 at 3000 and
            // 20 at 5000 to give 4000.
            Assert.Equal(3000, Project(station, benchmarks, 0));
            Assert.Equal(5000, Project(station, benchmarks, 20));
            Assert.Equal(30000, Project(station, benchmarks, 150));
            Assert.Equal(4000, Project(station, benchmarks, 10));

            // Without no-flow benchmarks a flow below the lowest gives the positive-off position,
            // which FindCalibratedStepPosition reports as not found; without any, nothing.
            benchmarks.RemoveAll(q => q.FlowRate == 0);
            // With the no-flow rows gone, 10 is below the lowest benchmark of 20, and the
            // positive-off position 2000 comes back. This is the same position MoveCS1200 reaches
            // for PositiveOff.
            Assert.Equal(2000, Project(station, benchmarks, 10));
            // An empty table gives no position at all.
            Assert.Null(Project(station, new List<FlowRateBenchmarkItem>(), 10));
        }

        [Fact]
        public void TheBenchmarkRunMeasuresFromTheHighestPositionDownAndEndsWhenAllAreMeasured()
        {
            // MoveToNextFlowRateBenchMark's next target (step and parameters allocated bare: the
            // parameters' constructor needs WPF); 0 ends the loop while the flow still runs.
            var parameters = FormatterServices.GetUninitializedObject(R.T("Modules.CS1200Calibration.Process.Parameters.CS1200CalibrationParameters"));
            var step = FormatterServices.GetUninitializedObject(R.T("Modules.CS1200Calibration.Process.Steps.MoveToNextFlowRateBenchMark"));
            // The dictionary maps each position to whether its benchmark was measured. The step
            // reads this same dictionary on each call, so changing an entry here changes its next
            // answer.
            var measured = new Dictionary<int, bool> { { 2000, false }, { 4000, false } };
            R.Set(parameters, "IsBenchmarkMeasuredByPosition", measured);
            R.Set(step, "Parameters", parameters);

            // The highest unmeasured position comes first: 4000, then 2000 once 4000 is marked,
            // then 0 when none is left.
            Assert.Equal(4000, R.Call(step, "PullNextBenchMarkTargetPosition"));
            measured[4000] = true;
            Assert.Equal(2000, R.Call(step, "PullNextBenchMarkTargetPosition"));
            measured[2000] = true;
            Assert.Equal(0, R.Call(step, "PullNextBenchMarkTargetPosition"));
        }

        private static List<FlowRateBenchmarkItem> Benchmarks()
        {
            var list = new List<FlowRateBenchmarkItem>();
            // Add appends to list through the closure, so the table reads as one line per
            // benchmark.
            void Add(Channel ch, RestrictorTypes r, int position, double flow) =>
                list.Add(new FlowRateBenchmarkItem { Channel = ch, Restrictor = r, Position = position, FlowRate = flow });
            // In the order the benchmark run adds them: from the open end down.
            Add(Channel.One, RestrictorTypes.Coarse, 12000, 100);
            Add(Channel.One, RestrictorTypes.Coarse, 9000, 60);
            Add(Channel.One, RestrictorTypes.Coarse, 5000, 20);
            Add(Channel.One, RestrictorTypes.Coarse, 3000, 0);
            Add(Channel.One, RestrictorTypes.Coarse, 2000, 0);
            // The channel-two row and the fine-restrictor row both carry 50 cc/min. The 8000
            // result for 50 shows that the projection uses only channel one's coarse rows.
            Add(Channel.Two, RestrictorTypes.Coarse, 7000, 50);
            Add(Channel.One, RestrictorTypes.RestrictorFlow, 4000, 50);
            return list;
        }

        /// <summary>
        /// The data is built for channel number 1 of Channel.One and the coarse restrictor. FP1's
        /// maximum step position is the bound the projection falls back to above the highest
        /// benchmark.
        /// </summary>
        private static object Projection(Station station, List<FlowRateBenchmarkItem> benchmarks, double flow, int position) =>
            R.New("Infrastructure.Utils.PositionAdjustment.PositionAdjustmentData", 1, Channel.One, RestrictorTypes.Coarse,
                benchmarks, flow, position, station.FP1.MaxStepPosition);

        private static int? Project(Station station, List<FlowRateBenchmarkItem> benchmarks, double flow)
        {
            // Every projection made through Project starts from 2000 steps, the lowest no-flow
            // benchmark.
            var data = Projection(station, benchmarks, flow, 2000);
            R.Call("Infrastructure.Utils.PositionAdjustment.CurrentPositionAdjustmentHelper", "SetProjectedPositionForFlowRate", data);
            return R.Get<int?>(data, "ProjectedPosition");
        }
    }
}

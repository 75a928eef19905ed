/*
 * Drives the flow controller through a fixed five-sample pressure rise and checks what it derives
 * from it: flow rate, volume, the valve DAC it steps toward the setpoint, and what it keeps once
 * stopped. StartAt is the shared setup: it starts a run and feeds the rise, so every later
 * GetProportionalValveDAC call works from a measured 100 cc/min. The second test checks how
 * StartFlowing clamps its setpoint and offset, the DAC limits at 0 and 255, and the static-DAC
 * mode. The low-pass filter is checked on its own at the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belrador.Common.Modules.DSP;
using Belrador.Common.Modules.FlowControl;
using Belrador.Common.Modules.FlowControl.Events;
using Prism.Events;
using Xunit;

namespace Belrador.Tests.Modules
{
    public class FlowControlTests
    {
        // A 1000 cc reservoir whose pressure rises 0.049 psi over the five-sample window flows
        // 0.049 / 14.7 * 1000 * 30 = 100 cc/min.
        private static readonly double[] Rise = { 0, 0.01225, 0.0245, 0.03675, 0.049 };

        private static FlowController StartAt(IEventAggregator eventAggregator, double setpoint, byte startingDac)
        {
            var controller = new FlowController(eventAggregator, 1000);
            controller.StartFlowing(setpoint, 500, startingDac, 0, 0, 14.7);
            foreach (var pressure in Rise) { controller.TakeReservoirPressureSamples(pressure); }
            return controller;
        }

        [Fact]
        public void ControllerMeasuresFlowAndVolumeAndOpensTheValveTowardTheSetpoint()
        {
            var eventAggregator = new EventAggregator();
            var published = new List<FlowData>();
            eventAggregator.GetEvent<FlowEvent>().Subscribe(e => published.Add(e.Data));

            var controller = StartAt(eventAggregator, 150, 100);
            Assert.Equal(100, controller.FlowRate, 6);
            Assert.Equal(0.049 / 14.7 * 1000, controller.Volume, 6);
            // Ten calls in a row are collected. Because the measured 100 is below the 150
            // setpoint, they must never fall and must end above the starting DAC of 100.
            var dacs = Enumerable.Range(0, 10).Select(i => (int)controller.GetProportionalValveDAC()).ToList();
            Assert.Equal(dacs.OrderBy(q => q), dacs);
            Assert.True(dacs.Last() > 100);

            // Built with no aggregator, so it adds nothing to the published list. A measured 100
            // against a setpoint of 50 must drive the DAC below 98 within ten calls.
            var tooHigh = StartAt(null, 50, 100);
            Assert.True(Enumerable.Range(0, 10).Select(i => tooHigh.GetProportionalValveDAC()).ToList().Last() < 98);

            // The sample of 5 after stopping must not count. Volume drops to 0, while TotalVolume
            // (about 3.333 cc), FinalReservoirPressure (0.049) and FinalDAC (the last DAC
            // collected) keep the run's values.
            controller.StopFlowing();
            controller.TakeReservoirPressureSamples(5);
            Assert.Equal(0, controller.Volume);
            Assert.Equal(0.049 / 14.7 * 1000, controller.TotalVolume, 6);
            Assert.Equal(0.049, controller.FinalReservoirPressure);
            Assert.Equal(dacs.Last(), controller.FinalDAC);
            Assert.True(published.First().IsFlowing);
            Assert.False(published.Last().IsFlowing);
            // Only the first controller publishes here: its first message is sent while flowing
            // and its last after stopping, seven in all.
            Assert.Equal(7, published.Count);

            // The low-pass filter settles on a steady flow; seeded, it starts there.
            var filter = LowPassFilterFactory.CreateLowPassFilter(2);
            var output = Enumerable.Range(0, 60).Select(i => filter.Process(100f)).ToList();
            // Fed a constant 100, the filter starts near zero, may overshoot by up to 5 percent,
            // and reads 100 to one decimal place by the sixtieth sample.
            Assert.InRange(output[0], 0, 5);
            Assert.InRange(output.Max(), 100, 105);
            Assert.Equal(100, output.Last(), 1);
            // Seeding runs on a task with a five-second wait, so a hang fails the test instead of
            // blocking it. A filter seeded with a value returns that value at once when fed it.
            var seeding = Task.Run(() => LowPassFilterFactory.CreateSeededLowPassFilter(2, 123.456));
            Assert.True(seeding.Wait(5000));
            Assert.Equal(123.456f, seeding.Result.Process(123.456f));
        }

        [Fact]
        public void SetpointOffsetAndValveLimitsHoldAndStaticModeHoldsTheStartingDac()
        {
            var controller = new FlowController(null, 1000);
            controller.StartFlowing(5, 500, 100, -9, 0, 14.7);
            // The test expects these clamped pairs: setpoint 5 with offset -9 becomes 10 and -3,
            // and 300 with -30 becomes 250 and -5.
            Assert.Equal(10, controller.FlowRateSetpoint);
            Assert.Equal(-3, controller.TotalVolumeOffset);
            controller.StartFlowing(300, 500, 100, -30, 0, 14.7);
            Assert.Equal(250, controller.FlowRateSetpoint);
            Assert.Equal(-5, controller.TotalVolumeOffset);
            // Passing minflowrate 2 lowers the floor, so a setpoint of 5 is kept.
            controller.StartFlowing(5, 500, 100, 4, 0, 14.7, minflowrate: 2);
            Assert.Equal(5, controller.FlowRateSetpoint);

            // Far below the setpoint with the valve fully open: the DAC stays at 255, never wraps.
            var open = StartAt(null, 250, 255);
            Assert.All(Enumerable.Range(0, 20).Select(i => open.GetProportionalValveDAC()), dac => Assert.Equal(255, dac));
            // A setpoint of 10 under a measured 100, with the valve shut, holds the DAC at 0
            // instead of going below it.
            var closed = StartAt(null, 10, 0);
            Assert.All(Enumerable.Range(0, 20).Select(i => closed.GetProportionalValveDAC()), dac => Assert.Equal(0, dac));

            // Static mode returns the given DAC on every call. After Clear, an ordinary run
            // controls again and climbs from 100 toward 250.
            open.StartFlowingStaticDAC(80, 0);
            Assert.All(Enumerable.Range(0, 5).Select(i => open.GetProportionalValveDAC()), dac => Assert.Equal(80, dac));
            open.Clear();
            open.StartFlowing(250, 500, 100, 0, 0, 14.7);
            Assert.True(Enumerable.Range(0, 10).Select(i => open.GetProportionalValveDAC()).ToList().Last() > 100);
        }
    }
}

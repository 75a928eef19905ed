using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Belrador.Common.Extensions.Scientific;
using BelradorFP.Enums;
using BelradorFP.Events.StepStatus;
using BelradorFP.Extensions;
using BelradorFP.Modules.CS1200Calibration.Evacuation;
using BelradorFP.Modules.CS1200Calibration.MeasureFlowRate;
using BelradorFP.Modules.FlowRate.Models;
using BelradorFP.Modules.Restrictors;
using BelradorFP.Modules.StepStatus.Models;
using BelradorFP.Modules.StepStatus.ViewModels;
using BelradorFP.Utils;
using BelradorFP.Utils.TargetFlowRate;
using Belrador.Tests.Station;
using Prism.Events;
using Xunit;

namespace Belrador.Tests.FlowProfessor
{
    /// <summary>
    /// The BelradorFP helpers joined as Norlanex joins them.
    /// </summary>
    public class FlowProfessorTests
    {
        /// <summary>
        /// Volume of channel one's single-position restrictor assembly (AssemblyVolumeML).
        /// </summary>
        private const double ASSEMBLY_ML = 5.1;

        [Fact]
        public void SampleIntervalIsLongEnoughForOneConverterCountToBeItsShareOfTheRise()
        {
            // SamplingProcess: canister plus assembly, 5 % precision. One converter count
            // (15/4095 psi) is 5 % of the rise 50 cc/min makes in 6005.1 mL over about 36 s.
            Assert.InRange(SampleIntervalCalculator.GetSampleIntervalSeconds(6000 + ASSEMBLY_ML, 50, 0.05), 35.5, 36.5);
        }

        [Fact]
        public void SizingRulesAtTheirLimits()
        {
            // No restrictor holds the flow, nor the zero of a duration not yet set.
            var noDuration = TargetFlowRateCalculator.CalculateTargetFlowRate(new TargetFlowRateParameters { SampleTempCelsius = 25, CanisterVolumeCC = 6000, TargetEndPsia = 7.348 });
            Assert.Equal(0, noDuration);
            Assert.Equal(RestrictorTypes.None, RestrictorClassifier.GetBestRestrictorForTargetFlowRate(noDuration).RestrictorValue);
            Assert.Equal(RestrictorTypes.None, RestrictorClassifier.GetBestRestrictorForTargetFlowRate(150).RestrictorValue);

            Assert.Equal(BallastTypes.Unknown, RequiredBallastHelper.GetRequiredBallast(10));
            Assert.Equal(BallastTypes.Bottle_100cc, RequiredBallastHelper.GetRequiredBallast(100));
            Assert.Equal(BallastTypes.Bottle_600cc, RequiredBallastHelper.GetRequiredBallast(600));
            Assert.Equal(BallastTypes.Conventional, RequiredBallastHelper.GetRequiredBallast(601));

            // CS1200CalibrationProcess's form: the floor holds for no volume, the cap above 28800 mL.
            Assert.Equal(1, SampleIntervalCalculator.GetSampleIntervalSeconds(0, 2, 0.02, 28800, 1));
            Assert.Equal(SampleIntervalCalculator.GetSampleIntervalSeconds(28800, 2, 0.02, 28800, 1),
                SampleIntervalCalculator.GetSampleIntervalSeconds(50000, 2, 0.02, 28800, 1));

            // EvacuateCS1200 picks 120, 60 or 30 s from its parameters' total volume (both allocated
            // bare: CS1200CalibrationParameters' constructor needs WPF).
            Func<double, double> evacuationSecs = totalML =>
            {
                var parameters = FormatterServices.GetUninitializedObject(R.T("Modules.CS1200Calibration.Process.Parameters.CS1200CalibrationParameters"));
                var step = FormatterServices.GetUninitializedObject(R.T("Modules.CS1200Calibration.Process.Steps.EvacuateCS1200"));
                R.Set(parameters, "TotalVolumeML", totalML);
                R.Set(step, "Parameters", parameters);
                return (double)R.Call(step, "GetEvacuationDurationFromTotalVolume");
            };
            var total = new[] { BallastTypes.Bottle_100cc, BallastTypes.Bottle_600cc, BallastTypes.Conventional }
                .Select(q => evacuationSecs(FlowProfessorMethods.GetTotalInstrumentVolume(ASSEMBLY_ML, q.GetVolumeML())));
            Assert.Equal(new double[] { 30, 60, 120 }, total);
        }

        [Fact]
        public void FlowRateComesFromThePressureRiseOfTheVolume()
        {
            // 105 mL at 12 psia atmosphere rising 0.4 psi/min: 105 x 0.4 / 12 = 3.5 cc/min (at the
            // measured atmosphere, as Norlanex's FlowRateMonitor counts the volume filled).
            var calculator = new FlowRateCalculator(105, 12, 1.9, Path());
            var start = DateTimeOffset.UtcNow;
            var rates = Enumerable.Range(0, 15)
                .Select(i => calculator.CalculateFlowRate(start.AddMilliseconds(400 * i), 4 + 0.4 * i * 0.4 / 60))
                .ToList();

            // A rate with every reading from the second on.
            Assert.Null(rates[0]);
            Assert.All(rates.Skip(1), q => Assert.Equal(3.5, q.Value, 6));
        }

        [Fact]
        public void EvacuationSucceedsAtTheTargetAndStopsAfterItsAttempts()
        {
            // LeakTest EvacuatePosition: 30 s, 5 attempts, the gauge vacuum in inHg (negative).
            var helper = new EvacuateCS1200Helper(30, false, 5);
            helper.StartEvacuation();
            helper.MonitorEvacuation((-4.0).ConvertToInchHgFromPsi());
            Assert.True(helper.IsEvacuating);
            Assert.False(helper.Success);
            helper.MonitorEvacuation((-10.0).ConvertToInchHgFromPsi());
            Assert.True(helper.Success);
            Assert.False(helper.IsEvacuating);

            // A vacuum stuck at 15 inHg: each attempt ends when its (short) duration passes; the
            // step opens a new one on its next tick, and after five the helper starts no more.
            var failing = new EvacuateCS1200Helper(0.05, false, 5);
            var attempts = 0;
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < 2)
            {
                failing.StartEvacuation();
                if (!failing.IsEvacuating)
                {
                    break;
                }

                attempts++;
                while (failing.IsEvacuating && watch.Elapsed.TotalSeconds < 2)
                {
                    Thread.Sleep(10);
                    failing.MonitorEvacuation(-15);
                }
            }

            Assert.Equal(5, attempts);
            Assert.False(failing.Success);
        }

        [Fact]
        public void MeasuringCompletesWithTheAverageOrFlagsATooShortMeasurement()
        {
            // WaitToMeasureFlowRate: the settle wait (5 s, not waited out here) runs first while
            // the pressure is below its 4 psia; the volume evacuated to 20 inHg is above it, so the
            // wait ends at once.
            var wait = new WaitToMeasureHelper(isFlowRateBenchMark: false, maxMeasurePsia: 4d);
            Assert.False(wait.GetIsCompleted(3));
            Assert.Contains("5", wait.Status);
            Assert.True(wait.GetIsCompleted(14.7 - 20.0.ConvertToPsiFromInchHg()));

            // 20 cc/min into the assembly and the 100 cc bottle from 20 inHg below 14.7 psia.
            var stable = Measure(20, benchmark: false);
            Assert.True(stable.IsCompleted);
            Assert.False(stable.Helper.IsMeasureDurationTooShort);
            Assert.Equal(20, stable.Helper.AverageFlowRate, 6);
            // Ten rates agree after about 4 s, near the start of the rise.
            Assert.InRange(stable.LastPsig, -9.8, -9.4);

            // 2000 cc/min fills the volume to within 0.7 psig of atmosphere in about 2 s, before
            // ten rates agree.
            var tooFast = Measure(2000, benchmark: false);
            Assert.True(tooFast.IsCompleted);
            Assert.True(tooFast.Helper.IsMeasureDurationTooShort);
            Assert.Contains("too short", tooFast.Helper.Status);
        }

        [Fact]
        public void MeasurementRules()
        {
            // A benchmark's first measurement, 100 cc/min into the assembly alone (full in about
            // 2 s), is flagged too, without the warning (MeasureFlowRate records the flag), and
            // keeps the rate of the readings it had.
            var benchmark = Measure(100, benchmark: true, ASSEMBLY_ML);
            Assert.True(benchmark.Helper.IsMeasureDurationTooShort);
            Assert.DoesNotContain("too short", benchmark.Helper.Status);
            Assert.InRange(benchmark.Helper.AverageFlowRate, 99, 101);

            // A flow still varying by 2 % does not complete while the volume is far from atmosphere.
            var helper = new MeasureFlowRateHelper(2, 0.01, 0.7, -3, false);
            helper.StartTimer();
            Assert.DoesNotContain(Enumerable.Range(0, 30), i => helper.GetIsCompleted(-8, i % 2 == 0 ? 20 : 20.4, 1500));

            // The rate follows a change of flow once a full interval has passed on the new slope.
            var calculator = new FlowRateCalculator(105, 12, 1.9, Path());
            var start = DateTimeOffset.UtcNow;
            double psia = 4;
            double? rate = null;
            for (int i = 1; i <= 20; i++)
            {
                psia += (i <= 10 ? 0.4 : 1.2) * 0.4 / 60;
                rate = calculator.CalculateFlowRate(start.AddMilliseconds(400 * i), psia);
            }

            Assert.Equal(10.5, rate.Value, 6);

            // Built before the board reports its atmosphere (0): no rate rather than infinity.
            var noAtmosphere = new FlowRateCalculator(105, 0, 1.9, Path());
            Assert.Null(noAtmosphere.CalculateFlowRate(start, 5));
            Assert.Null(noAtmosphere.CalculateFlowRate(start.AddSeconds(3), 6));
        }

        [Fact]
        public void StepStatusFollowsTheBenchmarkSequence()
        {
            var eventAggregator = new EventAggregator();
            var controller = new StepStatusController(eventAggregator, 1);
            var lines = Enumerable.Range(1, 4).Select(i => new StepStatusLineViewModel(eventAggregator, 1, i)).ToList();
            var otherChannel = new StepStatusLineViewModel(eventAggregator, 2, 1);
            string title = null;
            eventAggregator.GetEvent<StepTitleChangedEvent>().Subscribe(e => { if (e.Filter == 1) title = e.Value; });

            // PerformSetFlowRateBenchMarksSubProcess: titles, first step, then one pass of its loop.
            controller.ResetAllStepLineStates();
            controller.SetTitleAndStepDescriptions("Flow Rate Benchmarks", "Set Next Benchmark", "Move CS1200 To Benchmark", "Measure Flow Rate", "Completed");
            controller.SetNextStepAsActive();
            Assert.Equal(1, ActiveLine(lines));
            controller.SetNextStepAsActive();
            controller.SetNextStepAsActive();
            Assert.Equal(3, ActiveLine(lines));
            controller.ResetAllStepLineStates();
            controller.SetNextStepAsActive();
            Assert.Equal(1, ActiveLine(lines));

            // After the loop three more steps end on Completed.
            controller.SetNextStepAsActive();
            controller.SetNextStepAsActive();
            controller.SetNextStepAsActive();
            Assert.Equal(4, ActiveLine(lines));
            Assert.Equal("Flow Rate Benchmarks", title);
            Assert.Equal(new[] { "Set Next Benchmark", "Move CS1200 To Benchmark", "Measure Flow Rate", "Completed" }, lines.Select(q => q.Description));
            Assert.Equal(string.Empty, otherChannel.Description);
        }

        [Fact]
        public void StepStatusResetsAndPanelMessages()
        {
            var eventAggregator = new EventAggregator();
            var controller = new StepStatusController(eventAggregator, 1);
            var lines = Enumerable.Range(1, 4).Select(i => new StepStatusLineViewModel(eventAggregator, 1, i)).ToList();
            string title = null;
            eventAggregator.GetEvent<StepTitleChangedEvent>().Subscribe(e => { if (e.Filter == 1) title = e.Value; });
            controller.SetTitleAndStepDescriptions("Measure Flow Rate", "Measuring Flow Rate", "", "", "");
            for (int i = 0; i < 6; i++) controller.SetNextStepAsActive();
            Assert.Equal(4, ActiveLine(lines));

            // FlowRateBenchmarksViewModel's message for the whole panel shows on line 1 only; the
            // other channel's message leaves it alone.
            eventAggregator.GetEvent<StepStatusChangedEvent>().Publish(new StepStatusChangedEventArgs("Benchmarks cleared", 1));
            eventAggregator.GetEvent<StepStatusChangedEvent>().Publish(new StepStatusChangedEventArgs("Other channel", 2));
            Assert.Equal(new[] { "Benchmarks cleared", "", "", "" }, lines.Select(q => q.Description));
            Assert.Equal(0, ActiveLine(lines));

            // Stopped or errored benchmarks clear the steps and keep the title; ResetAll clears both.
            controller.SetTitleAndStepDescriptions("Flow Rate Benchmarks", "a", "b", "c", "d");
            controller.SetNextStepAsActive();
            controller.ResetAllSteps();
            Assert.All(lines, q => Assert.Equal(string.Empty, q.Description));
            Assert.Equal(0, ActiveLine(lines));
            Assert.Equal("Flow Rate Benchmarks", title);
            controller.ResetAll();
            Assert.Equal(string.Empty, title);
        }

        private static int ActiveLine(System.Collections.Generic.List<StepStatusLineViewModel> lines)
        {
            var active = lines.Where(q => q.IsActive).ToList();
            Assert.True(active.Count <= 1);
            return active.Count == 0 ? 0 : lines.IndexOf(active[0]) + 1;
        }

        private static string Path() => System.IO.Path.GetTempPath();

        private sealed class Run
        {
            public MeasureFlowRateHelper Helper;
            public bool IsCompleted;
            public double LastPsig;
        }

        /// <summary>
        /// MeasureFlowRate fed every 400 ms: the volume (the assembly and the 100 cc bottle unless
        /// given), the interval of CS1200CalibrationProcess (target 2 cc/min, 2 % precision),
        /// starting 20 inHg below 14.7 psia.
        /// </summary>
        private static Run Measure(double flowCCMin, bool benchmark, double? volumeML = null)
        {
            const double atmosphere = 14.7;
            var volume = volumeML ?? FlowProfessorMethods.GetTotalInstrumentVolume(ASSEMBLY_ML, BallastTypes.Bottle_100cc.GetVolumeML());
            var interval = SampleIntervalCalculator.GetSampleIntervalSeconds(volume, 2, 0.02, 28800, 1);
            var calculator = new FlowRateCalculator(totalVolumeML: volume, atmospherePsia: atmosphere, sampleIntervalSecs: interval, logDirectory: Path());
            var run = new Run { Helper = new MeasureFlowRateHelper(calculator.SampleIntervalSec, 0.01, 0.7, -3, false) };
            if (benchmark) run.Helper.DisableShortMeasureDurationWarning(); else run.Helper.EnableShortMeasureDurationWarning();
            run.Helper.StartTimer();

            var start = DateTimeOffset.UtcNow;
            var psia = atmosphere - 20.0.ConvertToPsiFromInchHg();
            for (int i = 0; i < 1000 && !run.IsCompleted; i++)
            {
                psia += flowCCMin * atmosphere / volume * 0.4 / 60;
                run.LastPsig = psia.ConvertToGaugeFromAbsolute(atmosphere);
                var rate = calculator.CalculateFlowRate(start.AddMilliseconds(400 * i), psia);
                run.IsCompleted = run.Helper.GetIsCompleted(run.LastPsig, rate, Convert.ToInt32(psia / 15 * 4095));
            }

            return run;
        }
    }
}

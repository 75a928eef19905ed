using System;
using Belrador.Common.Extensions.Scientific;
using BelradorFP.Modules.CS1200Calibration.MeasureFlowRate;
using BelradorFP.Modules.FlowRate.Models;
using BelradorFP.Utils;
using Xunit;

namespace Belrador.Tests.Issue14Flow
{
    public class FlowMeasurementTests
    {
        private const double ATMOSPHERE = 14.7;

        [Fact]
        public void AHundredCCPerMinuteReadsAboutAHundredInTheAssemblyAndWithTheHundredCCBottle()
        {
            // The benchmark's first measurement: the assembly alone (5.1 mL), full in about 2 s. It
            // ends at the pressure limit, with the rate of the readings it had.
            var benchmark = Measure(5.1, isFlowRateBenchMark: true);
            Assert.True(benchmark.IsMeasureDurationTooShort);
            Assert.InRange(benchmark.AverageFlowRate, 99, 101);

            // MEASURE FLOW 100CC: the assembly and the 100 cc bottle (interval about 39 s).
            var measureFlow = Measure(105.1, isFlowRateBenchMark: false);
            Assert.False(measureFlow.IsMeasureDurationTooShort);
            Assert.InRange(measureFlow.AverageFlowRate, 99, 101);
        }

        /// <summary>
        /// 100 cc/min into the volume evacuated to 20 inHg, polled every 400 ms: WaitToMeasureFlowRate's
        /// wait, then MeasureFlowRate's calculator and helper, built as the step builds them with the
        /// interval of CS1200CalibrationProcess (target 2 cc/min, 2 % precision).
        /// </summary>
        private static MeasureFlowRateHelper Measure(double volumeML, bool isFlowRateBenchMark)
        {
            var psia = ATMOSPHERE - 20.0.ConvertToPsiFromInchHg();
            Assert.True(new WaitToMeasureHelper(isFlowRateBenchMark: false, maxMeasurePsia: 4d).GetIsCompleted(psia));

            var interval = SampleIntervalCalculator.GetSampleIntervalSeconds(volumeML, 2, 0.02, 28800, 1);
            var calculator = new FlowRateCalculator(totalVolumeML: volumeML, atmospherePsia: ATMOSPHERE, sampleIntervalSecs: interval, logDirectory: System.IO.Path.GetTempPath());
            var helper = new MeasureFlowRateHelper(calculator.SampleIntervalSec, 0.01, 0.7, -3, false);
            if (isFlowRateBenchMark) helper.DisableShortMeasureDurationWarning(); else helper.EnableShortMeasureDurationWarning();
            helper.StartTimer();

            var start = DateTimeOffset.UtcNow;
            var isCompleted = false;
            for (int i = 1; i < 1000 && !isCompleted; i++)
            {
                psia += 100 * ATMOSPHERE / volumeML * 0.4 / 60;
                var rate = calculator.CalculateFlowRate(start.AddMilliseconds(400 * i), psia);
                isCompleted = helper.GetIsCompleted(psia.ConvertToGaugeFromAbsolute(ATMOSPHERE), rate, Convert.ToInt32(psia / 15 * 4095));
            }

            Assert.True(isCompleted);
            return helper;
        }
    }
}

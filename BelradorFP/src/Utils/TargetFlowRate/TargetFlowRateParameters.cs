/*
 * Inputs for the target flow rate: temperature in whole degrees Celsius, sample minutes, canister
 * volume and end pressure.
 */
namespace BelradorFP.Utils.TargetFlowRate
{
    public sealed class TargetFlowRateParameters
    {
        public int SampleTempCelsius { get; set; }

        public double SampleDurationMins { get; set; }

        public double CanisterVolumeCC { get; set; }

        public double TargetEndPsia { get; set; }
    }
}

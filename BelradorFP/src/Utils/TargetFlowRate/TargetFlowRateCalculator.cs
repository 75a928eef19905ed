namespace BelradorFP.Utils.TargetFlowRate
{
    public static class TargetFlowRateCalculator
    {
        /// <summary>
        /// 25 °C, the temperature the volumes refer to (and the one the station samples at).
        /// </summary>
        private const double REFERENCE_KELVIN = 298.15;

        /// <summary>
        /// Flow (cc/min) that fills the canister to the end pressure in the sample duration, scaled
        /// from 25 °C to the sample temperature. Zero when the duration is not positive.
        /// </summary>
        public static double CalculateTargetFlowRate(TargetFlowRateParameters parameters)
        {
            if (parameters.SampleDurationMins <= 0)
            {
                return 0;
            }

            var volumeML = SampleVolumeCalculator.GetVolumeToSample(parameters.TargetEndPsia, parameters.CanisterVolumeCC, false);
            return volumeML / parameters.SampleDurationMins * (parameters.SampleTempCelsius + 273.15) / REFERENCE_KELVIN;
        }
    }
}

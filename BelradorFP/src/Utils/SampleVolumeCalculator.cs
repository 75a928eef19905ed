namespace BelradorFP.Utils
{
    public static class SampleVolumeCalculator
    {
        private const double STANDARD_ATMOSPHERE_PSIA = 14.696;

        /// <summary>
        /// Air drawn into an evacuated canister to reach the end pressure, as a volume at one
        /// standard atmosphere (no reading is passed): for example 6000 mL to 7.348 psia gives
        /// 3000 mL. In litres with convertToLiters.
        /// </summary>
        public static double GetVolumeToSample(double targetEndPsia, double canisterVolumeML, bool convertToLiters)
        {
            var volumeML = canisterVolumeML * targetEndPsia / STANDARD_ATMOSPHERE_PSIA;
            return convertToLiters ? volumeML / 1000 : volumeML;
        }
    }
}

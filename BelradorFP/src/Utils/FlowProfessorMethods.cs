namespace BelradorFP.Utils
{
    public static class FlowProfessorMethods
    {
        /// <summary>
        /// Volume the flow rate is measured in: the restrictor assembly plus the ballast, plus an
        /// additional volume when asked; in litres with convertToLiters.
        /// </summary>
        public static double GetTotalInstrumentVolume(double assemblyVolumeML, double ballastVolumeML,
            bool includeAdditionalVolume = false, int additionalVolumeML = 0, bool convertToLiters = false)
        {
            var totalML = assemblyVolumeML + ballastVolumeML + (includeAdditionalVolume ? additionalVolumeML : 0);
            return convertToLiters ? totalML / 1000 : totalML;
        }
    }
}

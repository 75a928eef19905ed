namespace Belrador.Common.Extensions.Scientific
{
    /// <summary>
    /// Pressure conversions. Units only change scale; the sign is kept, so a pressure below
    /// atmosphere stays negative in gauge psi and in inHg.
    /// </summary>
    public static class ScientificExtensions
    {
        /// <summary>
        /// Inches of mercury (0 °C) in one psi.
        /// </summary>
        private const double INCH_HG_PER_PSI = 2.036021;

        public static double ConvertToGaugeFromAbsolute(this double absolutePsi, double atmospherePsi) => absolutePsi - atmospherePsi;

        public static double ConvertToInchHgFromPsi(this double psi) => psi * INCH_HG_PER_PSI;

        public static double ConvertToPsiFromInchHg(this double inchHg) => inchHg / INCH_HG_PER_PSI;
    }
}

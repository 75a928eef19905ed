using System;

namespace BelradorFP.Modules.Pressure.Models
{
    /// <summary>
    /// One pressure reading of a Flow Professor board.
    /// </summary>
    public interface IFPPressureData
    {
        DateTimeOffset TimeStampUTC { get; }

        double Psia { get; }

        /// <summary>
        /// Psia less the atmosphere reference, so negative under vacuum.
        /// </summary>
        double Psig { get; }

        /// <summary>
        /// Raw count of the pressure converter.
        /// </summary>
        int PressureDAC { get; }

        double AtmospherePsia { get; }
    }
}

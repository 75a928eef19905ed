/*
 * Immutable pressure reading. Psig is worked out on each read from the two stored pressures: for
 * example, 12.0 psia with a 14.7 psia atmosphere gives -2.7.
 */
using System;

namespace BelradorFP.Modules.Pressure.Models
{
    public sealed class FPPressureData : IFPPressureData
    {
        public FPPressureData(DateTimeOffset timeStampUTC, double psia, double atmospherePsia, int pressureDAC)
        {
            TimeStampUTC = timeStampUTC;
            Psia = psia;
            AtmospherePsia = atmospherePsia;
            PressureDAC = pressureDAC;
        }

        public DateTimeOffset TimeStampUTC { get; }

        public double Psia { get; }

        public double Psig => Psia - AtmospherePsia;

        public int PressureDAC { get; }

        public double AtmospherePsia { get; }
    }
}

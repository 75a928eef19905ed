/*
 * Turns a PressureUnitOfMeasure into either a long label with the symbol in parentheses, or a
 * short unit string that also marks absolute or gauge pressure. Values with no case fall through
 * to "None" in both methods.
 */
using Belrador.Common.Enums;

namespace Belrador.Common.Extensions
{
    public static class PressureUnitOfMeasureExtensions
    {
        public static string GetDisplayName(this PressureUnitOfMeasure value)
        {
            switch (value)
            {
                case PressureUnitOfMeasure.Psi:
                    return "Pounds/Square Inch (psi)";

                case PressureUnitOfMeasure.InHg:
                    return "Inches Mercury (inHg)";

                case PressureUnitOfMeasure.MmHg:
                    return "mm Mercury (mmHg)";

                case PressureUnitOfMeasure.KPa:
                    return "KiloPascal (kPa)";

                case PressureUnitOfMeasure.Millibar:
                    return "Millibar (mbar)";

                case PressureUnitOfMeasure.Torr:
                    return "Torr (torr)";

                default:
                    return "None";
            }
        }

        /// <summary>
        /// isGauge only picks the suffix: absolute by default, gauge when true. Psi takes the bare
        /// letter, so it gives "psia" or "psig", while every other unit takes the letter in
        /// parentheses, e.g. KPa with isGauge true gives "kPa(g)". The "None" fallback gets no
        /// suffix at all.
        /// </summary>
        public static string GetUnitAbbreviation(this PressureUnitOfMeasure value, bool isGauge = false)
        {
            string GetIsGaugeRelevantStr = "(a)";

            string GetIsGaugeRelevantStrReversed = "a";

            if (isGauge)
            {
                GetIsGaugeRelevantStr = "(g)";

                GetIsGaugeRelevantStrReversed = "g";
            }

            switch (value)
            {
                case PressureUnitOfMeasure.Psi:
                    return "psi" + GetIsGaugeRelevantStrReversed;

                case PressureUnitOfMeasure.InHg:
                    return "inHg" + GetIsGaugeRelevantStr;

                case PressureUnitOfMeasure.MmHg:
                    return "mmHg" + GetIsGaugeRelevantStr;

                case PressureUnitOfMeasure.KPa:
                    return "kPa" + GetIsGaugeRelevantStr;

                case PressureUnitOfMeasure.Millibar:
                    return "mbar" + GetIsGaugeRelevantStr;

                case PressureUnitOfMeasure.Torr:
                    return "torr" + GetIsGaugeRelevantStr;

                default:
                    return "None";
            }
        }
    }
}

/*
 * Pressure units; Psi comes first, so it is the default value.
 */
namespace Belrador.Common.Enums
{
    public enum PressureUnitOfMeasure
    {
        Psi,
        InHg,
        MmHg,
        KPa,
        Millibar,
        Torr
    }
}

/*
 * Length units; Foot comes first, so it is the default value.
 */
namespace Belrador.Common.Enums
{
    public enum LengthUnitOfMeasure
    {
        Foot,
        Meter
    }
}

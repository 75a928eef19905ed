/*
 * Time units; Minute comes first, so it is the default value.
 */
namespace Belrador.Common.Enums
{
    public enum TimeUnitOfMeasure
    {
        Minute,
        Hour,
        Day
    }
}

/*
 * Exposes two GCTypeConverter conversions as extension methods on GCType, so callers can write
 * value.GetContactType() or value.GetDisplayName() instead of calling the converter directly.
 */
using Belrador.Common.Enums;
using Belrador.Common.Functions.Converters;

namespace Belrador.Common.Extensions
{
    public static class GCTypeExtensions
    {
        public static ContactType GetContactType(this GCType value)
        {
            return GCTypeConverter.ConvertToContactType(value);
        }

        public static string GetDisplayName(this GCType value)
        {
            return GCTypeConverter.ConvertToDisplayString(value);
        }
    }
}

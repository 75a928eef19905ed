using Belrador.MVVM.Utils.Reflection;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Belrador.Common.Functions
{
    /// <summary>
    /// Type and value checks used by reflection-driven code.
    /// </summary>
    public static class Information
    {
        /// <summary>
        /// True for a value of a numeric type, or a string that parses as a number.
        /// </summary>
        public static bool IsNumeric(object obj)
        {
            if (obj == null)
                return false;

            if (obj is string text)
                return double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out _);

            return IsTypeNumeric(obj.GetType());
        }

        /// <summary>
        /// Integer and floating point types, and their nullable forms.
        /// </summary>
        public static bool IsTypeNumeric(Type type)
        {
            switch (Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;

                default:
                    return false;
            }
        }

        public static bool IsTypeByte(Type type) => (Nullable.GetUnderlyingType(type) ?? type) == typeof(byte);

        /// <summary>
        /// For an interface this includes the properties of the interfaces it inherits.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetPublicProperties(Type type) => ReflectionHelper.GetPublicProperties(type);

        public static bool IsNullableType(Type type) => Nullable.GetUnderlyingType(type) != null;

        /// <summary>
        /// Guards code that needs an interface type: anything else throws ArgumentException.
        /// </summary>
        public static bool IsTypeInterface(Type type)
        {
            if (type == null || !type.IsInterface)
                throw new ArgumentException($"{type?.FullName ?? "null"} is not an interface type.", nameof(type));

            return true;
        }
    }
}

/*
 * Extension-method wrappers that let callers write obj.IsNumeric() or type.IsNullableType()
 * instead of calling the static helpers in Functions.Information directly. Each one forwards its
 * argument unchanged and adds no logic of its own.
 */
using Belrador.Common.Functions;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Belrador.Common.Extensions.Information
{
    public static class InformationExtensions
    {
        public static bool IsNumeric(this object obj) => Belrador.Common.Functions.Information.IsNumeric(obj);
        public static bool IsTypeNumeric(this Type type) => Belrador.Common.Functions.Information.IsTypeNumeric(type);

        public static bool IsTypeByte(this Type type) => Belrador.Common.Functions.Information.IsTypeByte(type);

        public static IEnumerable<PropertyInfo> GetPublicProperties(this Type type) => Belrador.Common.Functions.Information.GetPublicProperties(type);

        public static bool IsNullableType(this Type type) => Belrador.Common.Functions.Information.IsNullableType(type);

    }
}

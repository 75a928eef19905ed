/*
 * Reads and writes properties by name or by PropertyInfo, lists public properties including those
 * inherited through interfaces, and converts IConvertible values to a target type. Lookups by name
 * walk the base-type chain and include non-public properties. Missing arguments and unknown names
 * throw argument exceptions. SetValue converts through TryChangeType before assigning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Belrador.MVVM.Utils.Reflection
{
    public static class ReflectionHelper
    {

        #region Private Method(s)

        /// <summary>
        /// Checks the type and then each base type in turn, returning the first match, or null
        /// after the root. GetProperty throws AmbiguousMatchException if one level has several
        /// properties with that name.
        /// </summary>
        private static PropertyInfo GetPropertyInfo(Type type, string propertyName)
        {
            PropertyInfo propInfo = null;
            do
            {
                propInfo = type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                type = type.BaseType;
            }
            while (propInfo == null && type != null);

            return propInfo;
        }

        #endregion Private Method(s)
        #region Public Method(s)

        public static PropertyInfo[] GetPublicProperties(Type type)
        {

            // Interfaces need their own walk because GetProperties on an interface does not return
            // members of the interfaces it inherits, even with FlattenHierarchy.
            if (type.IsInterface)
            {
                var propertyInfos = new List<PropertyInfo>();

                var considered = new List<Type>();
                var queue = new Queue<Type>();
                considered.Add(type);
                queue.Enqueue(type);

                while (queue.Count > 0)
                {
                    Type subType = queue.Dequeue();

                    foreach (Type subInterface in subType.GetInterfaces())
                    {
                        // The considered list keeps an interface reachable by two paths from being
                        // queued twice.
                        if (considered.Contains(subInterface))
                        {
                            continue;
                        }

                        considered.Add(subInterface);
                        queue.Enqueue(subInterface);
                    }

                    var typeProperties = subType.GetProperties(
                        BindingFlags.FlattenHierarchy
                        | BindingFlags.Public | BindingFlags.Instance);

                    var newPropertyInfos = typeProperties
                        .Where(x => !propertyInfos.Contains(x));

                    // Inserting at the front puts each later-visited interface's properties ahead
                    // of those already collected, so base interfaces come before the one passed
                    // in.
                    propertyInfos.InsertRange(0, newPropertyInfos);
                }

                return propertyInfos.ToArray();
            }

            return type.GetProperties(BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>
        /// Extension method. It throws ArgumentOutOfRangeException when no property of that name
        /// exists anywhere in the hierarchy.
        /// </summary>
        public static object GetPropertyValue(this Object obj, string propertyName)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            Type objType = obj.GetType();

            PropertyInfo propInfo = GetPropertyInfo(objType, propertyName);
            if (propInfo == null)
            {
                throw new ArgumentOutOfRangeException($"{nameof(propertyName)}", $"Couldn't find property {propertyName} in type {objType.FullName}");
            }

            return propInfo.GetValue(obj, null);
        }

        public static object GetPropertyValue(this Object obj, PropertyInfo propInfo)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            if (propInfo == null)
            {
                throw new ArgumentNullException(nameof(propInfo));
            }

            return propInfo.GetValue(obj, null);
        }

        public static void SetPropertyValue(this Object obj, string propertyName, object val)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            var objType = obj.GetType();
            PropertyInfo propInfo = GetPropertyInfo(objType, propertyName);

            if (propInfo == null)
            {
                throw new ArgumentOutOfRangeException($"{nameof(propertyName)}", $"Couldn't find property {propertyName} in type {objType.FullName}");
            }

            // PropertyInfo.SetValue throws when the property has no set accessor. SetValue<TValue>
            // below skips that case quietly instead.
            propInfo.SetValue(obj, val, null);
        }

        /// <summary>
        /// Nullable types implement no interfaces, so int? gives false here even though int gives
        /// true.
        /// </summary>
        public static bool ImplementsIConvertible(Type type)
        {
            if (type == null)
            {
                return false;
            }

            var interfaces = type.GetInterfaces();
            return interfaces.Contains(typeof(IConvertible));
        }

        /// <summary>
        /// A read-only property is skipped without error. The value is converted to the property
        /// type first, so a string "42" set on an int property is stored as 42.
        /// </summary>
        public static void SetValue<TValue>(System.Reflection.PropertyInfo propertyToSet, object targetObject, TValue value)
        {
            if (propertyToSet == null)
            {
                throw new ArgumentNullException($"{nameof(propertyToSet)} cannot be null");
            }

            if (targetObject == null)
            {
                throw new ArgumentNullException($"{nameof(targetObject)} cannot be null");
            }

            if (!propertyToSet.CanWrite)
            {
                return;
            }

            var adjustValue = TryChangeType(value, propertyToSet.PropertyType);
            propertyToSet.SetValue(targetObject, adjustValue);
        }

        /// <summary>
        /// Reads the current value and converts it only when the property's declared type is
        /// IConvertible. A null value is returned unchanged. Conversion failures propagate from
        /// Convert.ChangeType.
        /// </summary>
        public static object TryChangeType(System.Reflection.PropertyInfo propInfo, object valueSource, Type conversionType)
        {
            if (propInfo == null)
            {
                throw new ArgumentNullException(nameof(propInfo));
            }

            if (valueSource == null)
            {
                throw new ArgumentNullException(nameof(valueSource));
            }

            if (conversionType == null)
            {
                throw new ArgumentNullException(nameof(conversionType));
            }

            var value = propInfo.GetValue(valueSource);
            if (value == null)
            {
                return value;
            }
            
            if (ReflectionHelper.ImplementsIConvertible(propInfo.PropertyType))
            {
                // Nullable.GetUnderlyingType unwraps a target such as int? to int. The boxed int
                // is then assignable to the nullable property.
                return Convert.ChangeType(value, Nullable.GetUnderlyingType(conversionType) ?? conversionType);
            }

            return value;
        }

        /// <summary>
        /// Unlike the overload above, this checks the runtime type of the value. Values that are
        /// not convertible are returned as they are, leaving any type mismatch to the caller's
        /// assignment.
        /// </summary>
        public static object TryChangeType(object value, Type conversionType)
        {
            if (value == null)
            {
                return value;
            }

            if (conversionType == null)
            {
                throw new ArgumentNullException(nameof(conversionType));
            }

            Type valueType = value.GetType();
            if (value == null)
            {
                return value;
            }

            if (ImplementsIConvertible(valueType))
            {
                return Convert.ChangeType(value, Nullable.GetUnderlyingType(conversionType) ?? conversionType);
            }

            return value;
        }

        #endregion Public Method(s)
    }
}

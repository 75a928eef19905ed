using Belrador.Logging;
using Belrador.MVVM.Utils.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Belrador.Common.Utils
{
    /// <summary>
    /// Copies same-named public properties from one object to another by reflection. Any failure is
    /// logged to a fixed file path and swallowed, so callers never see an exception.
    /// </summary>
    public static class ClassCopyUtil
    {
        /// <summary>
        /// Properties are looked up on the generic type arguments, not on the runtime types, so
        /// members declared only on a derived class are not copied.
        /// </summary>
        public static void CopyFromOther<TSource, TTarget>(TSource source, TTarget target) where TSource : class where TTarget : class
        {
            // A null source or target does nothing and logs nothing.
            if (source == null)
                return;

            if (target == null)
                return;

            try
            {
                //Retrieve the target class properties (Our destination class)
                var targetProperties = ReflectionHelper.GetPublicProperties(typeof(TTarget));

                //Retrieve the source class properties (Our original class)
                var sourceProperties = ReflectionHelper.GetPublicProperties(typeof(TSource));

                // An exception on one property ends the whole loop, so properties after it keep
                // their old values and the target may be left partly copied.
                foreach (var targetProp in targetProperties)
                {
                    // Check to see if we can set a value on this property before we attempt to.
                    if (targetProp.CanWrite)
                    {
                        //Locate if we have a matching property to the target on the source
                        var sourceProp = sourceProperties.FirstOrDefault(q => q.Name == targetProp.Name);
                        if (sourceProp != null)
                        {
                            // Check if we can read from the source property
                            if (sourceProp.CanRead)
                            {
                                // A deep-cloneable value is cloned, so the target does not share
                                // that instance with the source. Any other value goes through a
                                // type conversion to the target property's type.
                                object valueToCopy = null;

                                //Check whether the property value we are copying is IDeepCloneable
                                //If it is then copy it through its DeepClone function
                                if (ReflectionHelper.GetPropertyValue(source, sourceProp) is Belrador.MVVM.Interfaces.IDeepCloneable creat)
                                {
                                    valueToCopy = creat.DeepClone();
                                }
                                else
                                {
                                    //If the property value is not IDeepCloneable do a normal copy
                                    valueToCopy = ReflectionHelper.TryChangeType(sourceProp, source, targetProp.PropertyType);
                                }

                                //Set the value to the target property
                                targetProp.SetValue(target, valueToCopy);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var log_file_path = @"C:\SmartLabs\Data\ErrorLogs\ClassCopyDebugLog.txt";
                DebugLog.WriteToLog(log_file_path, ex);
            }
        }

        public static void CopyFromSame<TClass>(TClass source, TClass target) where TClass : class
        {
            CopyFromOther(source, target);
        }

        /// <summary>
        /// Sets target properties whose names match dictionary keys, converting enum properties by
        /// name. Keys with no matching property are ignored.
        /// </summary>
        public static void CopyFromParametersDictionary<TClass>(IReadOnlyDictionary<string, string> parametersDictionary, TClass target) where TClass : class, new()
        {
            try
            {
                // This uses the runtime type of target, so properties on a derived class are
                // included. A null target throws here, and the exception is logged and swallowed.
                var targetType = target.GetType();

                // Get the properties of target.
                PropertyInfo[] targetProperties = ReflectionHelper.GetPublicProperties(targetType);

                foreach (var t in targetProperties)
                {
                    // Check to see if name matches the provided in parametersDictionary.
                    // If yes, set the value.
                    if (parametersDictionary.ContainsKey(t.Name))
                    {
                        // Nullable enum properties have ValueType as their base type, so they take
                        // the plain branch. Enum.Parse throws on an unknown name, which stops the
                        // remaining properties from being set.
                        if (t.PropertyType.BaseType.Equals(typeof(Enum)))
                        {
                            // This case is for one of our enums - we have to convert the string to an ENUM variable and then set the type
                            ReflectionHelper.SetValue(t, target, Enum.Parse(t.PropertyType, parametersDictionary[t.Name]));
                        }
                        else
                        {
                            ReflectionHelper.SetValue(t, target, parametersDictionary[t.Name]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var log_file_path = @"C:\SmartLabs\Data\ErrorLogs\ClassCopyDebugLog.txt";
                DebugLog.WriteToLog(log_file_path, ex);
            }
        }
    }
}

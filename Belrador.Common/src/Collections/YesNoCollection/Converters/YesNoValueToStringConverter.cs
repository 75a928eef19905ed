/*
 * Converts between bool and YesNoTypes for WPF bindings, and shows a bool as the text "Yes" or
 * "No". YesNoTypesConverter does the mapping, and YesNoValueToBoolConverter calls it in both
 * directions. YesNoValueToStringConverter works one way only. Input of the wrong type returns
 * Binding.DoNothing, so the binding target keeps its current value.
 */
using Belrador.Common.Collections.YesNoCollection.Enum;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;

namespace Belrador.Common.Collections.YesNoCollection.Converters
{
    public static class YesNoTypesConverter
    {
        /// <summary>
        /// Only Yes gives true; No, Error and any other enum value give false.
        /// </summary>
        public static bool ToBoolean(YesNoTypes yesNoValue)
        {
            bool boolValue = false;
            if(yesNoValue.Equals(YesNoTypes.Yes))
            {
                boolValue = true;
            }
            return boolValue;
        }

        public static YesNoTypes ToYesNoTypes(bool boolValue)
        {
            // Error is only a starting value, because both branches below replace it.
            YesNoTypes yesNoValue = YesNoTypes.Error;
            if (boolValue)
            {
                yesNoValue = YesNoTypes.Yes;
            }
            else
            {
                yesNoValue = YesNoTypes.No;
            }
            return yesNoValue;
        }
    }

    public class YesNoValueToBoolConverter : IValueConverter
    {
        /// <summary>
        /// The source value is a bool and the result is a YesNoTypes, so true gives Yes and false
        /// gives No.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object returnValue;
            if (value is bool)
            {
                try
                {
                    returnValue = YesNoTypesConverter.ToYesNoTypes((bool)value);
                }
                catch(Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    // On failure DoNothing leaves the bound target unchanged instead of pushing a
                    // bad value.
                    returnValue = Binding.DoNothing;
                }
            }
            else
            {
                // Null or any non-bool value lands here.
                return Binding.DoNothing;
            }

            return returnValue;
        }

        /// <summary>
        /// Maps the enum back to bool, so an Error value comes back as false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object returnValue;
            if (value is YesNoTypes)
            {
                try
                {
                    returnValue = YesNoTypesConverter.ToBoolean((YesNoTypes)value);
                }
                catch(Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    returnValue = Binding.DoNothing;
                }
            }
            else
            {
                return Binding.DoNothing;
            }
            return returnValue;
        }
    }

    public class YesNoValueToStringConverter : IValueConverter
    {
        /// <summary>
        /// The culture is ignored, so the text is always the English "Yes" or "No".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                try
                {
                    if ((bool)value)
                    {
                        return "Yes";
                    }
                    else
                    {
                        return "No";
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    return Binding.DoNothing;
                }
            }
            else
            {
                return Binding.DoNothing;
            }
        }

        /// <summary>
        /// Throws on any call, so this converter suits only one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

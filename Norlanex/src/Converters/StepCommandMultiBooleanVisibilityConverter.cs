/*
 * Turns two or three bound booleans into a Visibility for a step command. The first value says
 * whether the element should show, the second whether the step is enabled, and an optional third
 * whether something is pending. Null input, fewer than two values, or any value that is not a bool
 * collapses the element.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Norlanex.Converters
{
    public class StepCommandMultiBooleanVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values == null)
            {
                return Visibility.Collapsed;
            }

            if(values.Length < 2)
            {
                return Visibility.Collapsed;
            }

            foreach(object o in values)
            {
                if(!(o is bool))
                {
                    return Visibility.Collapsed;
                }
            }

            bool
                isVisible = System.Convert.ToBoolean(values[0]),
                isStepEnabled = System.Convert.ToBoolean(values[1]),
                isPending = false;

            int valLength = values.Length;

            // The pending flag is read only when exactly three values are bound; with two values
            // it stays false.
            if (valLength.Equals(3))
            {
                isPending = System.Convert.ToBoolean(values[2]);
            }

            if (isPending)
            {
                return Visibility.Collapsed;
            }
            // Order matters here. Pending beats everything. Then (true, false) gives Hidden, which
            // keeps the element's layout space, while any false first value gives Collapsed.
            if (isVisible && isStepEnabled)
            {
                return Visibility.Visible;
            }
            else if (!isVisible)
            {
                return Visibility.Collapsed;
            }
            else if (!isStepEnabled)
            {
                return Visibility.Hidden;
            }
            
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

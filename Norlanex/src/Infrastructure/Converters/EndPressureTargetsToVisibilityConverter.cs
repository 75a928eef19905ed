/*
 * Shows an element only when the bound EndPressureTargets value matches the unit named by the
 * converter parameter, so one binding per unit can toggle which input is visible. Anything else
 * gives Collapsed, including a null parameter or a value of another type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using Norlanex.Infrastructure.Enums;

namespace Norlanex.Infrastructure.Converters
{
    /// <summary>
    /// This converter converts an EndPressureTargets value to an appropriate <see cref="System.Windows.Visibility"/>based on a text parameter.
    /// </summary>    
    [ValueConversion(typeof(EndPressureTargets), typeof(Visibility))]
    public class EndPressureTargetsToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The parameter text is upper-cased before matching, so "psia" or "InHg" written in markup
        /// also hits these cases.
        /// </summary>
        private const string INHG = "INHG";
        private const string PSIA = "PSIA";
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is EndPressureTargets && parameter != null)
            {
                var temp = (EndPressureTargets)value;

                switch(parameter.ToString().ToUpper())
                {
                    case PSIA:
                        {                            
                            if (temp.Equals(EndPressureTargets.Psia))
                            {
                                return Visibility.Visible;
                            }
                            break;
                        }
                    // INHG pairs with EndPressureTargets.InHgBelowAtm. For example, parameter
                    // "inhg" with a Psia value breaks out of the switch and reaches the Collapsed
                    // return after it.
                    case INHG:
                        {                           
                            if (temp.Equals(EndPressureTargets.InHgBelowAtm))
                            {
                                return Visibility.Visible;
                            }
                            break;   
                        }
                    // An unrecognised parameter string collapses at once, without comparing the
                    // value.
                    default:
                        {
                            return Visibility.Collapsed;                            
                        }
                }
                return Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

using System;
using System.Windows;
using System.Windows.Data;
using Norlanex.Infrastructure.Enums;

namespace Norlanex.Infrastructure.Converters
{
    /// <summary>
    /// Converts a <see cref="Norlanex.Infrastructure.Enums.Channel"/> to a corresponding <see cref="System.Windows.Visibility"/>.
    /// </summary>
    /// <remarks>
    /// Pass the name of the <see cref="Norlanex.Infrastructure.Enums.Channel"/> as the parameter, if want to make item visible. Otherwise, <see cref="System.Windows.Visibility.Collapsed"/> is returned.
    /// </remarks>
    [ValueConversion(typeof(Channel), typeof(Visibility))]
    public class FPDeviceItemToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The parameter is matched against the enum member's name with an ordinal, case-sensitive
        /// comparison. For example, "One" matches Channel.One, but "one" or "1" do not.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {            
            if(!(value is Channel))
            {
                return Visibility.Collapsed;
            }

            // Without this check a null or empty parameter could never match, but this returns
            // before ToString is compared.
            if(parameter == null || string.IsNullOrEmpty(parameter.ToString()))
            {
                return Visibility.Collapsed;
            }

            if (parameter.ToString().Equals(value.ToString()))
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

using System;
using System.Globalization;
using System.Windows.Data;

namespace Norlanex.Converters
{
    /// <summary>
    /// Turns a bool state into a button caption; ConverterParameter selects the ContentType.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(string))]
    public class DiagnosticsContentConverter : IValueConverter
    {
        /// <summary>
        /// Converts the content.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToBoolean maps null to false, so an unset binding shows the "open" or
            // "connect" caption.
            var boolValue = System.Convert.ToBoolean(value);

            // The parameter must be convertible to an integer ContentType value.
            var contentType = System.Convert.ToInt32(parameter);

            switch ((ContentType) contentType)
            {
                case ContentType.Valve:
                    if (boolValue)
                    {
                        return "Close Valve";
                    }
                    else
                    {
                        return "Open Valve";
                    }
                case ContentType.Pint:
                    if (boolValue)
                    {
                        return "Spin Open";
                    }
                    else
                    {
                        return "Spin Close";
                    }
                case ContentType.Support:
                    if (boolValue)
                    {
                        return "Disconnect";
                    }
                    else
                    {
                        return "Connect";
                    }
            }
            // An unknown content type gives an empty caption rather than an exception.
            return "";
        }

        /// <summary>
        /// Converts the content back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <exception cref="System.NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way binding only; any attempt to convert back throws.
            throw new NotSupportedException();
        }
    }
}

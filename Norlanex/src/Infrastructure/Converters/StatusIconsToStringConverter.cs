using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using Belrador.Common.Controls.Indicators;

namespace Norlanex.Infrastructure.Converters
{
    /// <summary>
    /// Converts a <see cref="Belrador.Common.Controls.Indicators.StatusIcons"/> to corresponding text.
    /// </summary>
    [ValueConversion(typeof(StatusIcons), typeof(string))]
    public class StatusIconsToStringConverter : IValueConverter
    {
        private const string IS_COMMMUNICATING = "Communicating";
        private const string NOT_COMMUNICATING = "Not Communicating";
              

        /// <summary>
        /// Only StatusIcons.Online reads as "Communicating". Null, other types and every other icon
        /// state read as "Not Communicating".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null)
            {
                return NOT_COMMUNICATING;
            }

            if (!(value is StatusIcons))
            {
                return NOT_COMMUNICATING;
            }

            var temp = (StatusIcons)value;

            if (temp == StatusIcons.Online)
            {
                return IS_COMMMUNICATING;
            }
            
            return NOT_COMMUNICATING;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {            
            throw new NotImplementedException();
        }
    }
}

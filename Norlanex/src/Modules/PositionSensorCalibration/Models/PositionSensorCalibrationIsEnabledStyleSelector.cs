/*
 * Picks one of three settable WPF styles for each item. A running item gets IsRunning even if it
 * is also enabled, an enabled idle item gets IsEnabled, and any other item gets IsNotEnabled.
 */
using System.Windows;
using System.Windows.Controls;

namespace Norlanex.Modules.PositionSensorCalibration.Models
{
    public class PositionSensorCalibrationIsEnabledStyleSelector : StyleSelector
    {
        public Style IsEnabled { get; set; }

        public Style IsNotEnabled { get; set; }

        public Style IsRunning { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            var psciItem = item as PositionSensorCalibrationItem;
            // Null, or an item of any other type, falls back to the IsEnabled style.
            if (psciItem == null)
            {
                return IsEnabled;
            }
            if (psciItem.IsRunning)
            {
                return IsRunning;
            }
            if (psciItem.IsEnabled)
            {
                return IsEnabled;
            }
            return IsNotEnabled;
        }
    }
}

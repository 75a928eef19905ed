/*
 * Picks a row style for leak test selection entries from three settable styles, based on the
 * entry's running and enabled flags.
 */
using System.Windows;
using System.Windows.Controls;

namespace Norlanex.Modules.LeakTest.Models
{
    public class LeakTestSelectionItemStyleSelector : StyleSelector
    {
        #region Properties

        public Style IsEnabled { get; set; }

        public Style IsNotEnabled { get; set; }

        public Style IsRunning { get; set; }

        #endregion

        #region Methods

        public override Style SelectStyle(object item, DependencyObject container)
        {
            LeakTestSelectionItem tmp = item as LeakTestSelectionItem;

            // Null, or any item that is not a LeakTestSelectionItem, falls back to the IsEnabled
            // style.
            if (tmp == null)
            {
                return this.IsEnabled;
            }

            // Running wins over enabled, so a running entry gets IsRunning even when it is
            // disabled.
            if (tmp.IsRunning)
            {
                return this.IsRunning;
            }

            if (tmp.IsEnabled)
            {
                return this.IsEnabled;
            }

            return this.IsNotEnabled;
        }

        #endregion
    }
}

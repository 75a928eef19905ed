/*
 * Code-behind for a user control that loads its markup and exposes two widths as dependency
 * properties, so each instance can set, style or bind them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Views
{
    /// <summary>
    /// Interaction logic for OverrideView.xaml
    /// </summary>
    public partial class OverrideView : UserControl
    {

        /// <summary>
        /// Metadata gives a default of 500, so an instance where ColumnWidth is never set reads 500
        /// instead of 0.
        /// </summary>
        public static readonly DependencyProperty ColumnWidthProperty =
            DependencyProperty.Register(nameof(ColumnWidth), typeof(double), typeof(OverrideView), new PropertyMetadata(500d));

        public double ColumnWidth
        {
            get { return (double)GetValue(ColumnWidthProperty); }
            set { SetValue(ColumnWidthProperty, value); }
        }

        /// <summary>
        /// Defaults to 100; like ColumnWidth it has no validation or change callback, so any double
        /// is stored as given.
        /// </summary>
        public static readonly DependencyProperty DisplayNameWidthProperty =
            DependencyProperty.Register(nameof(DisplayNameWidth), typeof(double), typeof(OverrideView), new PropertyMetadata(100d));

        public double DisplayNameWidth
        {
            get { return (double)GetValue(DisplayNameWidthProperty); }
            set { SetValue(DisplayNameWidthProperty, value); }
        }

        /***************************************************************************/

        public OverrideView()
        {
            InitializeComponent();
        }

    }
}

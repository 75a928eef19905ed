/*
 * Code-behind for a WPF user control that loads its XAML and exposes one double dependency
 * property.
 */
using System.Windows;
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Controls
{
    public partial class CalibrationItemsView : UserControl
    {
        /// <summary>
        /// This is registered on this type, apart from the item control's property of the same
        /// name, so setting one leaves the other unchanged.
        /// </summary>
        public static readonly DependencyProperty NameColumnMinWidthProperty = DependencyProperty.Register("NameColumnMinWidth", typeof(double), typeof(CalibrationItemsView), new PropertyMetadata(100.0));

        public CalibrationItemsView()
        {
            InitializeComponent();
        }

        public double NameColumnMinWidth
        {
            get { return (double)GetValue(NameColumnMinWidthProperty); }
            set { SetValue(NameColumnMinWidthProperty, value); }
        }

    }
}

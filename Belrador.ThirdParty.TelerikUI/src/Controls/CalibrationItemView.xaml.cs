/*
 * Code-behind for a WPF user control that loads its XAML in the constructor and exposes four
 * dependency properties with per-class defaults, so markup, styles and bindings can set them per
 * instance. Values are stored in the WPF property system through GetValue and SetValue, not in
 * fields.
 */
using System.Windows;
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Controls
{
    public partial class CalibrationItemView : UserControl
    {
        public static readonly DependencyProperty CustomNameProperty = DependencyProperty.Register("CustomName", typeof(string), typeof(CalibrationItemView), new PropertyMetadata("Custom Name"));
        /// <summary>
        /// The default has to be a double literal like 100.0, because metadata defaults must match
        /// the registered type; passing 100 as an int would throw at registration.
        /// </summary>
        public static readonly DependencyProperty NameColumnMinWidthProperty = DependencyProperty.Register("NameColumnMinWidth", typeof(double), typeof(CalibrationItemView), new PropertyMetadata(100.0));
        public static readonly DependencyProperty UseCustomNameProperty = DependencyProperty.Register("UseCustomName", typeof(bool), typeof(CalibrationItemView), new PropertyMetadata(false));
        public static readonly DependencyProperty UseAdjustedValueProperty = DependencyProperty.Register("UseAdjustedValue", typeof(bool), typeof(CalibrationItemView), new PropertyMetadata(false));

        public CalibrationItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// XAML and bindings call GetValue and SetValue directly, so logic added to these wrappers
        /// would be skipped.
        /// </summary>
        public string CustomName
        {
            get { return (string)GetValue(CustomNameProperty); }
            set { SetValue(CustomNameProperty, value); }
        }

        public double NameColumnMinWidth
        {
            get { return (double)GetValue(NameColumnMinWidthProperty); }
            set { SetValue(NameColumnMinWidthProperty, value); }
        }

        public bool UseAdjustedValue
        {
            get { return (bool)GetValue(UseAdjustedValueProperty); }
            set { SetValue(UseAdjustedValueProperty, value); }
        }

        public bool UseCustomName
        {
            get { return (bool)GetValue(UseCustomNameProperty); }
            set { SetValue(UseCustomNameProperty, value); }
        }
    }
}

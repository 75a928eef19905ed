/*
 * User control that loads its markup and exposes ProgressValue as a dependency property, so it can
 * be set or bound per instance.
 */
using System.Windows;
using System.Windows.Controls;

namespace Belrador.Common.Indicators
{
    public partial class BelradorRadProgressBar : UserControl
    {

        public BelradorRadProgressBar()
        {
            InitializeComponent();
        }


        public double ProgressValue
        {
            get { return (double)GetValue(ProgressValueProperty); }
            set { SetValue(ProgressValueProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so ProgressValue starts at 0 and has no range check or
        /// change callback.
        /// </summary>
        public static DependencyProperty ProgressValueProperty = DependencyProperty.Register(nameof(ProgressValue), typeof(double), typeof(BelradorRadProgressBar));

    }

}

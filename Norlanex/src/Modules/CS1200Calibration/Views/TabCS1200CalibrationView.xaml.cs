/*
 * Code-behind for the calibration tab; it only loads the layout defined in XAML.
 */
namespace Norlanex.Modules.CS1200Calibration.Views
{
    using System.Windows.Controls;

    public partial class TabCS1200CalibrationView : UserControl
    {
        public TabCS1200CalibrationView()
        {
            this.InitializeComponent();
        }
    }
}

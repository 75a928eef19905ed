using System.Windows.Controls;

namespace Norlanex.Modules.PositionSensorCalibration.Views
{
    public partial class PositionSensorCalibrationView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first; it loads the XAML and creates radGrid.
        /// </summary>
        public PositionSensorCalibrationView()
        {
            InitializeComponent();
        }
    }
}

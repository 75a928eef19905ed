/*
 * Code-behind for a user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.Calibration
{
    public partial class SPRCalibrationView : UserControl
    {
        public SPRCalibrationView()
        {
            InitializeComponent();
        }
    }
}

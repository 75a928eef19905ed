/*
 * Code-behind for a user control; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.Calibration
{
    public partial class SPRModuleCalibrationDiagram : UserControl
    {
        public SPRModuleCalibrationDiagram()
        {
            InitializeComponent();
        }
    
    }
}

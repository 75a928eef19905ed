/*
 * Code-behind for the SPR analog inputs view; its constructor only loads the control's markup.
 */
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.Diagnostics
{
    /// <summary>
    /// Interaction logic for SPRAnalogInputsView.xaml
    /// </summary>
    public partial class SPRAnalogInputsView : UserControl
    {
        public SPRAnalogInputsView()
        {
            InitializeComponent();
        }
    }
}

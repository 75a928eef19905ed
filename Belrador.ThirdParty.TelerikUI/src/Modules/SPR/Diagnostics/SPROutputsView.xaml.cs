/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.Diagnostics
{
    public partial class SPROutputsView : UserControl
    {
        public SPROutputsView()
        {
            InitializeComponent();
        }
    }
}

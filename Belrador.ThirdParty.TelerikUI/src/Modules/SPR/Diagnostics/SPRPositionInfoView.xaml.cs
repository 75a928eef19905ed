/*
 * Code-behind of a WPF view; InitializeComponent loads its XAML layout.
 */
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.Diagnostics
{
    public partial class SPRPositionInfoView : UserControl
    {
        public SPRPositionInfoView()
        {
            InitializeComponent();
        }
    }
}

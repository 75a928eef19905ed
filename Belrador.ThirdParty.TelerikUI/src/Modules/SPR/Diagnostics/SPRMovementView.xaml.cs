/*
 * Code-behind for the SPR movement view; its constructor does nothing beyond loading the markup.
 */
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.Diagnostics
{
    /// <summary>
    /// Interaction logic for SPRMovementView.xaml
    /// </summary>
    public partial class SPRMovementView : UserControl
    {
        public SPRMovementView()
        {
            InitializeComponent();

        }
    }
}

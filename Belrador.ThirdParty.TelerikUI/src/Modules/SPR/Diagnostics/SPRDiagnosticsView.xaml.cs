/*
 * Code-behind for the SPR diagnostics view; its constructor does nothing beyond loading the
 * control's markup.
 */
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.Diagnostics
{
    /// <summary>
    /// Interaction logic for SPRDiagnosticsView.xaml
    /// </summary>
    public partial class SPRDiagnosticsView : UserControl
    {
        public SPRDiagnosticsView()
        {
            InitializeComponent();

        }
    }
}

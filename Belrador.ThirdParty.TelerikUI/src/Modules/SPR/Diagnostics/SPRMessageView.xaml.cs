/*
 * Code-behind for the SPR message view; its constructor only loads the control's markup.
 */
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.Diagnostics
{
    /// <summary>
    /// Interaction logic for SPRMessageView.xaml
    /// </summary>
    public partial class SPRMessageView : UserControl
    {
        public SPRMessageView()
        {
            InitializeComponent();

        }
    }
}

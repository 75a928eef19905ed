/*
 * Code-behind for the SPR digital inputs view; the constructor only loads the markup, and nothing
 * else is defined.
 */
using System.Windows;
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.Diagnostics
{
    /// <summary>
    /// Interaction logic for SPRDigitalInputsView.xaml
    /// </summary>
    public partial class SPRDigitalInputsView : UserControl
    {
        public SPRDigitalInputsView()
        {
            InitializeComponent();
        }

    }

}

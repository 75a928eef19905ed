/*
 * Code-behind for a user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.Configuration
{
    public partial class SPRConfigurationViewOld : UserControl
    {
        public SPRConfigurationViewOld()
        {
            InitializeComponent();
        }
    }
}

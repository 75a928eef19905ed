/*
 * Code-behind for the SP check view; the constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.SPCheck
{

    public partial class SPCheckView : UserControl
    {
        public SPCheckView()
        {
            InitializeComponent();
        }
    }
}

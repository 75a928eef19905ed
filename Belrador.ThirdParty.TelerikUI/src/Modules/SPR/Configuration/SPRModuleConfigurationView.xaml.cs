/*
 * Code-behind for a configuration view whose grid MouseLeave handlers call CommitEdit. An
 * unfinished cell edit is committed when the pointer leaves the grid, instead of staying open
 * until focus moves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belrador.ThirdParty.TelerikUI.Controls;

namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.Configuration
{
    public partial class SPRModuleConfigurationView : UserControl
    {
        public SPRModuleConfigurationView()
        {
            InitializeComponent();
        }

        private void RadGridViewFixedPositions_MouseLeave(object sender, MouseEventArgs e)
        {
            RadGridViewFixedPositions.CommitEdit();
        }

        private void RadGridViewSequence_MouseLeave(object sender, MouseEventArgs e)
        {
            RadGridViewModules.CommitEdit();
        }
    }
}

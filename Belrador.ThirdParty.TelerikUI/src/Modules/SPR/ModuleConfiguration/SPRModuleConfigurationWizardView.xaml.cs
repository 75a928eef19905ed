/*
 * Code-behind for the SPR module configuration wizard view that loads its markup and adds one
 * mouse handler.
 */
using System.Windows;
using System.Windows.Input;


namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.ModuleConfiguration
{
    /// <summary>
    /// Interaction logic for SPRModuleConfigurationWizardView.xaml
    /// </summary>
    public partial class SPRModuleConfigurationWizardView
    {
        /// <summary>
        /// Unchecks the clamp code reference toggle when the pointer leaves, so it does not stay
        /// checked after the mouse moves away.
        /// </summary>
        private void clampCodeReferencePopupToggle_MouseLeave(object sender, MouseEventArgs e)
        {
            clampCodeReferencePopUpToggle.IsChecked = false;
        }

        public SPRModuleConfigurationWizardView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Modules.SPR.ModuleConfiguration
{
    /// <summary>
    /// The code reference popup view found within the SPR module configuration view.
    /// </summary>
    public partial class ModuleIDCodeReferencePopUpView : UserControl
    {
        /// <summary>
        /// Handles the opening of the code reference popup.
        /// </summary>
        public static readonly DependencyProperty IsModuleIDCodeReferencePopupOpenProperty =
        DependencyProperty.Register(nameof(IsModuleIDCodeReferencePopupOpen), typeof(bool),
            typeof(ModuleIDCodeReferencePopUpView), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets whether the ModuleID code reference popup is open.
        /// </summary>
        public bool IsModuleIDCodeReferencePopupOpen
        {
            // Defaults to false, so the code reference popup starts closed.
            get { return (bool)GetValue(IsModuleIDCodeReferencePopupOpenProperty); }
            // Setting this property opens or closes the popup without touching the view's other
            // state.
            set { SetValue(IsModuleIDCodeReferencePopupOpenProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleIDCodeReferencePopUpView"/> class.
        /// </summary>
        public ModuleIDCodeReferencePopUpView()
        {
            // Only loads the XAML-defined layout; the popup state lives in the dependency property
            // above.
            InitializeComponent();
        }
    }
}

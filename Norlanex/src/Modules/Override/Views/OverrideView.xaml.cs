namespace Norlanex.Modules.Override.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for OverrideView.xaml
    /// </summary>
    public partial class OverrideView : UserControl
    {
        /// <summary>
        /// Loads the XAML content for the view.
        /// </summary>
        public OverrideView()
        {
            InitializeComponent();
        }
    }
}

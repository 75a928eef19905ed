/*
 * Code-behind that only loads the XAML-defined configuration view.
 */
using System.Windows.Controls;

namespace Norlanex.Modules.Configuration.Views
{
    public partial class ConfigurationView : UserControl
    {
        public ConfigurationView()
        {
            InitializeComponent();
        }
    }
}

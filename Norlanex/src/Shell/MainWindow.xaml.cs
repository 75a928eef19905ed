using System.Windows;

namespace Norlanex.Shell
{
    /// <summary>
    /// The station's window: top nav, left nav and the selected tab (its DataContext is the NavigationBuilder).
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}

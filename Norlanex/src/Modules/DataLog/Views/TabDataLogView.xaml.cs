/*
 * Partial view class whose constructor does nothing except build its markup-defined interface
 * through InitializeComponent.
 */
using System.Windows;


namespace Norlanex.Modules.DataLog.Views
{
    // Interaction logic for TabDataLogView.xaml
    public partial class TabDataLogView
    {
        public TabDataLogView()
        {
            InitializeComponent();
        }
    }
}

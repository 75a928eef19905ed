/*
 * Benchmark view code-behind; the constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Norlanex.Modules.FlowRateBenchmarks.Views
{
    public partial class FlowRateBenchmarksView : UserControl
    {
        public FlowRateBenchmarksView()
        {
            InitializeComponent();
        }
    }
}

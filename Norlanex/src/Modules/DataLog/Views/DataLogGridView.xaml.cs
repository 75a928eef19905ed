/*
 * Code-behind for the data log grid: its constructor only builds the layout declared in markup by
 * calling InitializeComponent.
 */
using Norlanex.Modules.DataLog.ViewModels;
using Telerik.Windows.Controls;

namespace Norlanex.Modules.DataLog.Views
{
    public partial class DataLogGridView
    {
        public DataLogGridView()
        {
            InitializeComponent();
        }
    }
}

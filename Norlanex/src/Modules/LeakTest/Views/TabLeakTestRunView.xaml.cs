using System.Linq;
using System.Windows.Controls;
using Norlanex.Modules.LeakTest.Models;
using Norlanex.Modules.LeakTest.ViewModels;

namespace Norlanex.Modules.LeakTest.Views
{
    public partial class TabLeakTestRunView : UserControl
    {
        #region Constructor/Destructor

        public TabLeakTestRunView()
        {
            // Loads the layout defined in XAML. Named elements are null before this call.
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Mirrors the positions grid's selection into the view model's SelectedItems, the
        /// process's own list of the positions a run evacuates.
        /// </summary>
        private void PositionsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(this.DataContext is TabLeakTestRunViewModel viewModel))
            {
                return;
            }

            e.RemovedItems.OfType<LeakTestSelectionItem>().ToList().ForEach(q => viewModel.SelectedItems.Remove(q));
            e.AddedItems.OfType<LeakTestSelectionItem>().ToList().ForEach(q => viewModel.SelectedItems.Add(q));
        }

        #endregion
    }
}

/*
 * Code-behind for the calibration screen that copies the grid's current selection into the view
 * model each time the selection changes.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Norlanex.Modules.PositionSensorCalibration.Models;
using Norlanex.Modules.PositionSensorCalibration.ViewModels;

namespace Norlanex.Modules.PositionSensorCalibration.Views
{
    public partial class PositionSensorCalibrationView : UserControl
    {
        public PositionSensorCalibrationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The process calibrates the view model's SelectedItems, so they follow the grid's selection.
        /// </summary>
        private void radGrid_SelectionChanged(object sender, EventArgs e)
        {
            var viewModel = DataContext as PositionSensorCalibrationViewModel;
            // Does nothing until the DataContext is a PositionSensorCalibrationViewModel.
            if (viewModel == null)
            {
                return;
            }

            // Clearing first makes the collection match the grid exactly, including an empty
            // selection; OfType drops any selected row that is not a calibration item.
            viewModel.SelectedItems.Clear();
            foreach (var item in radGrid.SelectedItems.OfType<PositionSensorCalibrationItem>())
            {
                viewModel.SelectedItems.Add(item);
            }
        }
    }
}

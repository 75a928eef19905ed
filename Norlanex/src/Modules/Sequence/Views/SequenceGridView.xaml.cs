using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Norlanex.Modules.Sequence.Views
{
    /// <summary>
    /// Interaction logic for SequenceGridView.xaml
    /// </summary>
    public partial class SequenceGridView : UserControl
    {
        public SequenceGridView()
        {
            InitializeComponent();
            Loaded += SequenceGridView_Loaded;
        }

        private void RadDateTimePickerStartTime_Loaded(object sender, RoutedEventArgs e)
        {
            // Only when the current row is a SequenceItem is the start-time picker limited to now
            // or later. The limit is taken each time the editor loads, so the earliest selectable
            // time is when editing began.
            if (RadGridViewSequence.CurrentItem is Models.SequenceItem)
            {

                if (sender is Telerik.Windows.Controls.RadDateTimePicker dtp)
                {
                    var dt = System.DateTime.Now;
                    dtp.SelectableDateStart = dt;
                    dtp.DisplayDateStart = dt;
                }
            }
        }

        private void SequenceGridView_Loaded(object sender, RoutedEventArgs e)
        {
            // Copy and paste work cell by cell, and pasting skips hidden columns.
            RadGridViewSequence.ClipboardCopyMode =
             Telerik.Windows.Controls.GridViewClipboardCopyMode.Cells;
            RadGridViewSequence.ClipboardPasteMode =
                Telerik.Windows.Controls.GridViewClipboardPasteMode.Cells
                | Telerik.Windows.Controls.GridViewClipboardPasteMode.SkipHiddenColumns;

            // Loaded can fire again when the control is re-shown, so the handler detaches after
            // configuring the grid once.
            Loaded -= SequenceGridView_Loaded;
        }

        private void RadGridViewSequence_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Disabled, queued, running and ended rows are not enabled: a run reads their start
            // time and duration, so they are not edited. They stay selectable, so ENABLE and CLEAR
            // still reach them.
            if (e.Row.Item is Models.SequenceItem item && !item.IsEnabled) e.Cancel = true;
        }

        private void RadGridViewSequence_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SET AS START ITEM, FILL, CLEAR, ENABLE/DISABLE and Run Selected Item act on the view
            // model's SelectedItems, so the grid's row selection is copied there. Selection changes
            // of the editors inside the cells bubble up too and are skipped.
            if (e.OriginalSource != RadGridViewSequence) return;
            if (!(DataContext is ViewModels.SequenceViewModel viewModel)) return;

            foreach (var item in e.RemovedItems.OfType<Models.SequenceItem>())
            {
                viewModel.SelectedItems.Remove(item);
            }

            foreach (var item in e.AddedItems.OfType<Models.SequenceItem>())
            {
                if (!viewModel.SelectedItems.Contains(item))
                    viewModel.SelectedItems.Add(item);
            }
        }

    }
}

// Stand-in for the commercial grid control of the Telerik.Windows.Controls namespace, built on the
// plain WPF DataGrid. Only what the project's XAML and code use: Columns, CommitEdit, CurrentItem,
// GridViewDataColumn.CellEditTemplate, the clipboard copy/paste modes and a RowStyleSelector that
// follows its items' changes.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.ChartView")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// What a copy puts on the clipboard.
    /// </summary>
    public enum GridViewClipboardCopyMode
    {
        None = 1,
        Cells = 2
    }

    /// <summary>
    /// How a paste is applied to the grid.
    /// </summary>
    [Flags]
    public enum GridViewClipboardPasteMode
    {
        None = 1,
        Cells = 2,
        SkipHiddenColumns = 4
    }

    /// <summary>
    /// A data grid. Copy follows <see cref="ClipboardCopyMode"/>; a paste of tab-separated text
    /// fills the cells from the current cell on when <see cref="ClipboardPasteMode"/> has Cells.
    /// </summary>
    public class RadGridView : DataGrid
    {
        private GridViewClipboardCopyMode _ClipboardCopyMode = GridViewClipboardCopyMode.Cells;

        public RadGridView()
        {
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPaste, (s, e) =>
                e.CanExecute = ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.Cells) && !IsReadOnly));
        }

        public new GridViewClipboardCopyMode ClipboardCopyMode
        {
            get { return _ClipboardCopyMode; }
            set
            {
                _ClipboardCopyMode = value;
                base.ClipboardCopyMode = value == GridViewClipboardCopyMode.Cells
                    ? DataGridClipboardCopyMode.ExcludeHeader
                    : DataGridClipboardCopyMode.None;
            }
        }

        public GridViewClipboardPasteMode ClipboardPasteMode { get; set; } = GridViewClipboardPasteMode.None;

        /// <summary>
        /// A row's style is selected again when its item raises PropertyChanged (from any thread),
        /// so a RowStyleSelector that reads the item's state stays current. The subscription is weak.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (RowStyleSelector != null && item is INotifyPropertyChanged source) PropertyChangedEventManager.AddHandler(source, OnItemPropertyChanged, string.Empty);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            if (item is INotifyPropertyChanged source) PropertyChangedEventManager.RemoveHandler(source, OnItemPropertyChanged, string.Empty);
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ItemContainerGenerator.ContainerFromItem(sender) is DataGridRow row)
                    row.Style = RowStyleSelector.SelectStyle(sender, row);
            }));
        }

        private void OnPaste(object sender, ExecutedRoutedEventArgs e)
        {
            var text = Clipboard.GetText();
            if (string.IsNullOrEmpty(text) || CurrentColumn == null) return;

            var columns = Columns.OrderBy(c => c.DisplayIndex)
                .Where(c => !ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.SkipHiddenColumns)
                            || c.Visibility == Visibility.Visible)
                .ToList();
            var items = Items.Cast<object>().Where(i => i != CollectionView.NewItemPlaceholder).ToList();
            var firstColumn = columns.IndexOf(CurrentColumn);
            var row = CurrentItem == null ? -1 : items.IndexOf(CurrentItem);
            if (firstColumn < 0 || row < 0) return;

            foreach (var line in text.TrimEnd('\r', '\n').Split('\n'))
            {
                if (row >= items.Count) break;
                var cells = line.TrimEnd('\r').Split('\t');
                for (var i = 0; i < cells.Length && firstColumn + i < columns.Count; i++)
                {
                    columns[firstColumn + i].OnPastingCellClipboardContent(items[row], cells[i]);
                }
                row++;
            }
            e.Handled = true;
        }
    }

    /// <summary>
    /// A grid column whose cell editor is the <see cref="CellEditTemplate"/>.
    /// </summary>
    public class GridViewDataColumn : DataGridTemplateColumn
    {
        public static readonly DependencyProperty CellEditTemplateProperty =
            DependencyProperty.Register(nameof(CellEditTemplate), typeof(DataTemplate), typeof(GridViewDataColumn),
                new PropertyMetadata(null, (d, e) => ((GridViewDataColumn)d).CellEditingTemplate = (DataTemplate)e.NewValue));

        public DataTemplate CellEditTemplate
        {
            get { return (DataTemplate)GetValue(CellEditTemplateProperty); }
            set { SetValue(CellEditTemplateProperty, value); }
        }
    }
}

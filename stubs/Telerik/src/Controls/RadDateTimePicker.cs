// Stand-in for the commercial date-and-time picker of the Telerik.Windows.Controls namespace, built
// on a plain WPF DatePicker (the date) and a TextBox (the time of day).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Edits a date and time in <see cref="SelectedValue"/>. A value entered before
    /// <see cref="SelectableDateStart"/> is raised to it; <see cref="DisplayDateStart"/> is the
    /// first date the calendar shows.
    /// </summary>
    public class RadDateTimePicker : ContentControl
    {
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register(nameof(SelectedValue), typeof(DateTime?), typeof(RadDateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((RadDateTimePicker)d).ShowValue()));

        public static readonly DependencyProperty SelectableDateStartProperty =
            DependencyProperty.Register(nameof(SelectableDateStart), typeof(DateTime?), typeof(RadDateTimePicker));

        public static readonly DependencyProperty DisplayDateStartProperty =
            DependencyProperty.Register(nameof(DisplayDateStart), typeof(DateTime?), typeof(RadDateTimePicker),
                new PropertyMetadata(null, (d, e) => ((RadDateTimePicker)d)._DatePicker.DisplayDateStart = ((DateTime?)e.NewValue)?.Date));

        private readonly DatePicker _DatePicker = new DatePicker { MinWidth = 110 };
        private readonly TextBox _TimeBox = new TextBox { MinWidth = 50, VerticalContentAlignment = VerticalAlignment.Center };
        private bool _Showing;

        public RadDateTimePicker()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_DatePicker);
            panel.Children.Add(_TimeBox);
            Content = panel;

            _DatePicker.SelectedDateChanged += (s, e) => TakeInput();
            _TimeBox.LostFocus += (s, e) => TakeInput();
        }

        public DateTime? SelectedValue
        {
            get { return (DateTime?)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        public DateTime? SelectableDateStart
        {
            get { return (DateTime?)GetValue(SelectableDateStartProperty); }
            set { SetValue(SelectableDateStartProperty, value); }
        }

        public DateTime? DisplayDateStart
        {
            get { return (DateTime?)GetValue(DisplayDateStartProperty); }
            set { SetValue(DisplayDateStartProperty, value); }
        }

        private void ShowValue()
        {
            _Showing = true;
            _DatePicker.SelectedDate = SelectedValue?.Date;
            _TimeBox.Text = SelectedValue?.ToString("t", CultureInfo.CurrentCulture) ?? string.Empty;
            _Showing = false;
        }

        private void TakeInput()
        {
            if (_Showing) return;

            DateTime time;
            var date = _DatePicker.SelectedDate;
            DateTime? value = null;
            if (date.HasValue)
            {
                value = DateTime.TryParse(_TimeBox.Text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out time)
                    ? date.Value.Date + time.TimeOfDay
                    : date.Value.Date + (SelectedValue?.TimeOfDay ?? TimeSpan.Zero);
            }
            if (value.HasValue && SelectableDateStart.HasValue && value < SelectableDateStart)
            {
                value = SelectableDateStart;
            }

            SelectedValue = value;
            ShowValue();
        }
    }
}

/*
 * Code-behind for the channel configuration view. Each time the start-time picker requests to be
 * brought into view, its earliest selectable and displayed date moves to the current time.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Norlanex.Modules.Configuration.Views
{
    public partial class ChannelConfigurationView : UserControl
    {
        public ChannelConfigurationView()
        {
            InitializeComponent();
        }

        private void RadDateTimePickerStartTime_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            var now = DateTime.Now;
            RadDateTimePickerStartTime.SelectableDateStart = now;
            RadDateTimePickerStartTime.DisplayDateStart = now;
        }
    }
}

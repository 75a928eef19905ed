/*
 * Picks the WPF style for a sequence row from its state, in a fixed order. A running row gets
 * IsRunning whatever else is true. An enabled row on channel One or Two gets that channel's style,
 * with a separate variant when it is the start item. Any other row gets IsNotEnabled, and an item
 * that is not a SequenceItem falls back to IsEnabledCH1. The six styles are settable properties
 * supplied by whoever creates the selector.
 */
using Belrador.Common.Modules.Sequence.Enums;
using Norlanex.Infrastructure.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace Norlanex.Modules.Sequence.Models
{
    public class IsEnabledStyle : StyleSelector
    {
        public Style IsEnabledCH1 { get; set; }

        public Style IsEnabledAndStartItemCH1 { get; set; }

        public Style IsEnabledCH2 { get; set; }

        public Style IsEnabledAndStartItemCH2 { get; set; }

        public Style IsNotEnabled { get; set; }

        public Style IsRunning { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            var si = item as SequenceItem;

            if (si == null)
                return IsEnabledCH1;

            if (si.IsRunning())
                return IsRunning;

            if (si.IsEnabled && si.Channel == Infrastructure.Enums.Channel.One)
            {
                if(si.IsStartItem)
                    return IsEnabledAndStartItemCH1;

                return IsEnabledCH1;
            }

            if (si.IsEnabled && si.Channel == Infrastructure.Enums.Channel.Two)
            {
                if (si.IsStartItem)
                    return IsEnabledAndStartItemCH2;

                return IsEnabledCH2;
            }     

            return IsNotEnabled;
        }
    }
}

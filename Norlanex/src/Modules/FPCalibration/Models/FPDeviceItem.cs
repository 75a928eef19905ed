/*
 * Pairs a Channel value with its display text; both are plain auto-properties that raise no change
 * notification.
 */
using Norlanex.Infrastructure.Enums;
using Prism.Mvvm;

namespace Norlanex.Modules.FPCalibration.Models
{
    public class FPDeviceItem : BindableBase
    {
        public Channel Value { get; set; }

        public string Display { get; set; }

        public FPDeviceItem()
        {

        }
    }
}

/*
 * Builds the default item for one channel: the Channel is set first, then SetDefaultValues assigns
 * gain 960 and zero 0.
 */
using Norlanex.Infrastructure.Enums;

namespace Norlanex.Modules.FPCalibration.Models
{
    internal static class FPCalibrationItemFactory
    {
        internal static FPCalibrationItem CreateDefault(Channel channel)
        {
            var fpCalibrationItem = new FPCalibrationItem { Channel = channel };
            fpCalibrationItem.SetDefaultValues();
            return fpCalibrationItem;
        }
    }
}

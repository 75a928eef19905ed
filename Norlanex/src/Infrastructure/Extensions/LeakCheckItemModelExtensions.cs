/*
 * Returns a leak check item to its starting state by clearing its times, measurements and result
 * text and setting its status to Undetermined.
 */
using Belrador.Common.Modules.Sequence.Enums;
using Norlanex.Modules.LeakCheck.Models;

namespace Norlanex.Infrastructure.Extensions
{
    public static class LeakCheckItemModelExtensions
    {
        public static void Reset(this LeakCheckItem item)
        {
            item.StartTime = null;
            item.EndTime = null;

            item.IsSelected = false;
            item.Status = SequenceStatus.Undetermined;

            // Measurements are set to zero rather than null.
            item.PositionVoltage = 0;
            item.StartPressure = 0;
            item.EndPressure = 0;
            item.LeakRatePsiPerMinute = 0;

            item.Result = string.Empty;
            item.Detail = string.Empty;

            // The item always ends enabled, whatever its state before.
            item.IsEnabled = true;
        }
    }
}

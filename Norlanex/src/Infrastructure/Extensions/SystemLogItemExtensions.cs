using Norlanex.Modules.SystemLog.Models;

namespace Norlanex.Infrastructure.Extensions
{
    /// <summary>
    /// Keeps a running flow-volume total per channel system log.
    /// </summary>
    public static class SystemLogItemExtensions
    {
        /// <summary>
        /// Increment the LitersFlowed property by the how much volume has flowed since last time this method has been called
        /// </summary>
        /// <param name="systemLogItem"></param>
        /// <param name="liters"></param>
        public static void IncrementTotalLitersFlowed(this SystemLogItem systemLogItem, double liters)
        {
            // The delta is added as given; a negative value lowers the total and nothing here
            // rejects it.
            systemLogItem.TotalLitersFlowed += liters;
        }

        /// <summary>
        /// Reset the LitersFlowed property back to zero
        /// </summary>
        /// <param name="systemLogItem"></param>
        public static void ResetTotalLitersFlowed(this SystemLogItem systemLogItem)
        {
            systemLogItem.TotalLitersFlowed = 0;
        }
    }
}

/*
 * Builds a SystemLogItem for one channel and applies its defaults, so its last sample start time
 * is the current time.
 */
using Norlanex.Infrastructure.Enums;

namespace Norlanex.Modules.SystemLog.Models
{
    internal static class SystemLogItemFactory
    {
        #region Methods - Internal

        internal static SystemLogItem CreateDefault(Channel channel)
        {
            var answer = new SystemLogItem
            {
                Channel = channel
            };

            answer.SetDefaultValues();

            return answer;
        }

        #endregion Methods - Internal
    }
}

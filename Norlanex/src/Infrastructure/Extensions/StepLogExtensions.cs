using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.StepLog.Models;
using Norlanex.Modules.StepLog.ViewModels;

namespace Norlanex.Infrastructure.Extensions
{
    /// <summary>
    /// Maps a channel to its per-channel step log through the IStepLog interface, so callers need
    /// not know the concrete view model.
    /// </summary>
    internal static class StepLogExtensions
    {
        /// <summary>
        /// Get the StepLogItem that corresponds to the given Channel
        /// </summary>
        /// <param name="stepLog"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        internal static IStepLogItem GetStepLogItem(this IStepLog stepLog, Channel channel)
        {
            switch (channel)
            {
                case Channel.One:
                    return stepLog.CH1StepLog;
                case Channel.Two:
                    return stepLog.CH2StepLog;
                // Any channel value other than One or Two falls back to the channel 1 log rather
                // than returning null, so callers always get a log item.
                default:
                    return stepLog.CH1StepLog;
            }
        }
    }
}

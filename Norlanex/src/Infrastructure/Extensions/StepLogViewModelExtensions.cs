using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.StepLog.Models;
using Norlanex.Modules.StepLog.ViewModels;

namespace Norlanex.Infrastructure.Extensions
{
    /// <summary>
    /// Same channel mapping as the IStepLog version, but it returns the concrete StepLogItem that
    /// the StepLogItem extensions require.
    /// </summary>
    internal static class StepLogViewModelExtensions
    {
        /// <summary>
        /// Get the StepLogItem that corresponds to the given Channel
        /// </summary>
        /// <param name="stepLogVM"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        internal static StepLogItem GetStepLogItem(this StepLogViewModel stepLogVM, Channel channel)
        {
            switch (channel)
            {
                case Channel.One:
                    return stepLogVM.CH1StepLog;
                case Channel.Two:
                    return stepLogVM.CH2StepLog;
                default:
                    // Unknown channel values fall back to channel 1, never null.
                    return stepLogVM.CH1StepLog;
            }
        }
    }
}

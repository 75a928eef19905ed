/*
 * Tells a caller, at most every five seconds, whether a sample that the system log shows as
 * running should be restarted. When it should, it also records whether to restart a whole sequence
 * or a single sample.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.SystemLog.Models;
using Belrador.Common.Utils;


namespace Norlanex.Infrastructure.Utils
{
    internal sealed class RestartSampleHelper
    {
        private const double CHECK_INTERVAL_SECS = 5d;

        private readonly BelradorStopwatch _SampleRestartCheckTimer = new BelradorStopwatch();
        private readonly SystemLogItem _SystemLogItem;

        internal RestartSampleHelper(SystemLogItem systemLogItem)
        {
            _SystemLogItem = systemLogItem;
            _SampleRestartCheckTimer.Start();
        }

        internal bool GetDoesSampleNeedToRestart()
        {
            if (_SampleRestartCheckTimer.Elapsed.TotalSeconds < CHECK_INTERVAL_SECS)
            {
                return false;
            }

            // This helper never clears WasSampling, so while it stays true each later check
            // returns true again.
            _SampleRestartCheckTimer.Restart();

            if (!_SystemLogItem.WasSampling)
            {
                return false;
            }

            SetRestartType();
            return true;
        }

        /// <summary>
        /// Any of the three sequence run types restarts as a sequence; every other type restarts as
        /// a single sample.
        /// </summary>
        private void SetRestartType()
        {
            if (_SystemLogItem.LastSampleRunType == SampleRunType.Sequence
                || _SystemLogItem.LastSampleRunType == SampleRunType.RestartSequence
                || _SystemLogItem.LastSampleRunType == SampleRunType.SequenceStartAtSelectedItem)
            {
                RestartType = SampleRunType.RestartSequence;
                return;
            }

            RestartType = SampleRunType.RestartSingle;
        }

        /// <summary>
        /// Updated only when GetDoesSampleNeedToRestart returns true, so read it after such a call.
        /// </summary>
        internal SampleRunType RestartType { get; private set; }
    }
}

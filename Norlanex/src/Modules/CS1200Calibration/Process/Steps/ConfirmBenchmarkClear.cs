/*
 * Warns that continuing will permanently delete every flow rate benchmark for the channel and
 * restrictor, and shows a countdown that Start and each Tick refresh. The step times out after
 * half a minute, which matches the 30-second countdown. Skip runs the benchmark clear command,
 * while Finish and OnTimeOut only reset the messages shown.
 */
using Norlanex.Models.Core.Base;
using Norlanex.Modules.CS1200Calibration.Process.Steps.Base;
using Norlanex.Modules.CS1200Calibration.Process.Parameters;
using BelradorFP.Extensions;

namespace Norlanex.Modules.CS1200Calibration.Process.Steps
{
    internal sealed class ConfirmBenchmarkClear : CS1200CalibrationStepBase
    {
        private readonly double _SecondsToWait;

        public ConfirmBenchmarkClear(CoreChannelBase core, CS1200CalibrationParameters parameters) : base(core, parameters)
        {
            IsTimeOutEnabled = true;
            // 0.5 minutes equals _SecondsToWait, so the countdown reaches zero just as the timeout
            // fires.
            TimeOutMinutes = 0.5;
        _SecondsToWait = 30;
        }

        protected override bool Finish()
        {
            ClearStepStatusAndError();
            SetIsSkipVisible(false);
            return true;
        }

        protected override void OnTimeOut()
        {
            SetStepStatus("Time has expired, aborting clear benchmarks");
            ClearStepError();
        }

        protected override bool Skip()
        {
            this.Parameters.FlowRateBenchmarksViewModel.ClearCommand.Execute(Channel);
            return true;
        }

        protected override bool Start()
        {
            SetTimedContinueMessage();
            SetStepError("WARNING: Pressing CONTINUE will permanently DELETE all benchmarks for this channel and restrictor");
            // The Skip button is shown only while this prompt is up; Finish hides it again.
            SetIsSkipVisible(true);
            return true;
        }

        protected override void Tick()
        {
            SetTimedContinueMessage();
        }

        private void SetTimedContinueMessage()
        {
            // Example: 12.4 s elapsed gives 17.6, which N0 shows as 18. The clamp keeps the text
            // at 0 if a tick lands after 30 s but before the timeout handler runs.
            var secs = _SecondsToWait - this.Elapsed.TotalSeconds;
            if (secs < 0)
            {
                secs = 0;
            }
            SetStepStatus($"Press CONTINUE within {secs.ToString("N0")} secs to delete all benchmarks for CH {ChannelName} Restrictor {Parameters.Restrictor.GetDisplayName()}");
        }
    }
}

/*
 * Holds the sampling process while the channel is not communicating. Each Tick shows how long it
 * has waited since the step's timer started and stops the timer as soon as communication is back.
 */
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps.Base;
using Norlanex.Models.Core.Base;

namespace Norlanex.Modules.Sampling.Process.Steps
{
    internal sealed class DelaySampling : SamplingStepBase
    {
        internal DelaySampling(CoreChannelBase core, SamplingParameters parameters) : base(core, parameters)
        {
            IsTimeOutEnabled = false;
        }

        #region Members

        //---------------------------------------------------------------------------
        protected override bool Skip()
        {
            SetStatus("Skipping");
            return true;
        }

        //---------------------------------------------------------------------------
        protected override void Tick()
        {
            if (!IsCommunicating)
            {
                // Hours, Minutes and Seconds are the components of the TimeSpan, so days are not
                // shown. A 25-hour wait reads as "1h 0m 0s".
                System.TimeSpan timeDifference = System.DateTime.Now.Subtract(base.TimerStartTime);
                SetStatus(string.Format("Waiting for communications to resume...  {0}h {1}m {2}s Elapsed", timeDifference.Hours, timeDifference.Minutes, timeDifference.Seconds));
            }
            else
            {
                // Stopping the timer on the first tick that sees communication ends the wait, so a
                // channel that is already communicating passes through after a single tick.
                StopTimer();
            }
        }

        #endregion
    }
}

/*
 * Waits after a failed leak check, with Skip visible and a 60-minute timeout, for the user to
 * confirm a retry. PerformLeakCheckSubProcess runs it only when retries are enabled and the last
 * attempt asked for one.
 */
using Norlanex.Models.Core.Base;
using Norlanex.Modules.LeakCheck.Process.Parameters;
using Norlanex.Modules.LeakCheck.Process.Steps.Base;

namespace Norlanex.Modules.LeakCheck.Process.Steps
{
    internal sealed class WaitForRetryConfirmation : LeakCheckStepBase
    {
        #region Internal Constructors

        internal WaitForRetryConfirmation(CoreChannelBase core, LeakCheckParameters parameters) : base(core, parameters)
        {
            IsTimeOutEnabled = true;
            TimeOutMinutes = 60;
        }

        #endregion Internal Constructors

        #region Protected Methods

        protected override bool Finish()
        {
            SetIsSkipVisible(false);
            return true;
        }

        protected override bool Start()
        {
            DisplayMessage();
            SetIsSkipVisible(true);
            return true;
        }

        #endregion Protected Methods

        #region Private Methods

        private void DisplayMessage()
        {
            SetStatus("Leak Check Failed, Press continue to retry leak check");
        }

        /// <summary>
        /// No per-tick work, so the step ends only from outside or by timeout.
        /// </summary>
        protected override void Tick() { }

        #endregion Private Methods
    }
}

/*
 * Shows one guidance message as the status and waits, with Skip visible, for up to 60 minutes.
 * RunRestrictorCheckWalkthrough chains several of these, and RunRestrictorLeakCheck reuses it as a
 * repeat-or-stop prompt.
 */
using Norlanex.Models.Core.Base;
using Norlanex.Modules.LeakCheck.Process.Parameters;
using Norlanex.Modules.LeakCheck.Process.Steps.Base;

namespace Norlanex.Modules.LeakCheck.Process.Steps
{
    internal sealed class RestrictorCheckWalkthrough : LeakCheckStepBase
    {
        #region Private Fields

        private readonly string _Message;

        #endregion Private Fields

        #region Internal Constructors

        internal RestrictorCheckWalkthrough(CoreChannelBase core, LeakCheckParameters parameters, string message) : base(core, parameters)
        {
            _Message = message;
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

        /// <summary>
        /// Skipping does nothing extra and reports success, so skip simply moves past the message.
        /// </summary>
        protected override bool Skip() => true;

        protected override bool Start()
        {
            DisplayMessage();
            SetIsSkipVisible(true);
            return true;
        }

        /// <summary>
        /// No per-tick work; the message stays until the user acts or the timeout runs out.
        /// </summary>
        protected override void Tick() { }

        #endregion Protected Methods

        #region Private Methods

        private void DisplayMessage()
        {
            SetStatus(_Message);
        }

        #endregion Private Methods
    }
}

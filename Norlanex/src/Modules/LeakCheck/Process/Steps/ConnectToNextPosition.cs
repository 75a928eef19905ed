/*
 * Prompts the user to connect an evacuated canister to the item's channel and position, then waits
 * with Skip visible. The step ends when it is ended from outside or times out after 10 minutes.
 */
using Belrador.Common.Globalization.Dictionaries;
using Norlanex.Models.Core;
using Norlanex.Modules.LeakCheck.Process.Parameters;
using Norlanex.Modules.LeakCheck.Process.Steps.Base;

namespace Norlanex.Modules.LeakCheck.Process.Steps
{
    internal sealed class ConnectToNextPosition : LeakCheckStepBase
    {
        #region Internal Constructors

        internal ConnectToNextPosition(CoreChannel core, LeakCheckParameters parameters) : base(core, parameters)
        {
            IsTimeOutEnabled = true;
            TimeOutMinutes = 10;
        }

        #endregion Internal Constructors

        #region Protected Methods

        protected override bool Finish()
        {
            SetIsSkipVisible(false);
            StopTimer();
            return true;
        }

        protected override bool Start()
        {
            DisplayConnectMessage();
            SetIsSkipVisible(true);
            return true;
        }

        /// <summary>
        /// Nothing happens per tick, so the step never ends itself.
        /// </summary>
        protected override void Tick() { }

        #endregion Protected Methods

        #region Private Methods

        private void DisplayConnectMessage()
        {
            SetStatus($"Connect evacuated sample canister to CH {Parameters.LeakCheckItem.ChannelAsString} Position {Parameters.LeakCheckItem.PositionAsString}");
            // The prompt appears both on the status line and in the item's Detail column.
            Parameters.LeakCheckItem.Detail = "Press continue when ready";
        }

        #endregion Private Methods
    }
}

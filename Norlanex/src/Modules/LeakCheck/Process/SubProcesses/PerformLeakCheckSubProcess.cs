/*
 * Runs one leak-check attempt for the item held in the parameters. It closes the CS1200, moves the
 * rotary valve to the item's position when the channel has one, optionally guides the user to
 * evacuate the tubing, then runs RunLeakCheck. Afterwards it either waits for a retry confirmation
 * or, with the guide on, prompts the user to open the canister valve. The valve helpers skip their
 * work once IsCancelled is set, and that flag is returned to the caller.
 */
using Belrador.Common.Modules.Sequence.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.LeakCheck.Process.Parameters;
using Norlanex.Modules.LeakCheck.Process.Steps;
using System;
using Infrastructure = Norlanex.Infrastructure;

namespace Norlanex.Modules.LeakCheck.Process.SubProcesses
{
    internal sealed class PerformLeakCheckSubProcess : E1900ProcessBase<LeakCheckParameters>
    {
        #region Internal Constructors

        internal PerformLeakCheckSubProcess(CoreChannel core) : base(core, "LeakCheckProcess")
        { }

        #endregion Internal Constructors

        #region Protected Methods

        protected override bool PerformProcess(object arg)
        {
            // Any argument other than LeakCheckParameters returns false without touching hardware.
            var _Parameters = arg as LeakCheckParameters;
            if (_Parameters == null)
            {
                return false;
            }

            CloseCS1200(_Parameters);
            MoveRotaryValveToPosition(_Parameters);

            if (_Parameters.UseStepByStepGuide)
            {
                RunStep(new WaitForUserToEvacuateTubing(Core, _Parameters));
            }

            RunLeakCheckItem(_Parameters);

            return _Parameters.IsCancelled;
        }

        #endregion Protected Methods

        #region Private Methods

        private void CloseCS1200(LeakCheckParameters parameters)
        {
            if (parameters.IsCancelled)
            {
                return;
            }

            try
            {
                parameters.CS1200TargetPosition = Infrastructure.Enums.CS1200Positions.PositiveOff;
                RunStep(new MoveCS1200ToPosition(Core, parameters));

                parameters.LeakCheckItem.Detail = "Closing CS1200";
                // Communication is checked after the move step; losing it cancels the attempt
                // before the CS1200 adjustment.
                if (!Core.IsCommunicating)
                {
                    parameters.IsCancelled = true;
                    return;
                }

                RunStep(new AdjustCS1200(Core, parameters, true));
                parameters.LeakCheckItem.Detail = "CS1200 Closed";
            }
            catch (Exception _Exception)
            {
                // An exception while moving or adjusting is shown as the status and becomes a
                // cancel instead of propagating.
                SetStatus(_Exception.Message);
                parameters.IsCancelled = true;
            }
        }

        private void MoveRotaryValveToPosition(LeakCheckParameters parameters)
        {
            if (parameters.IsCancelled)
            {
                return;
            }
            // Channels without a rotary valve skip this step; otherwise the target is the display
            // name of the item's position.
            if (Core.Configuration.GetChannelConfiguration(Core.Channel).UsesRotaryValve() == false)
            {
                return;
            }

            parameters.RotaryValveTargetPosition = parameters.LeakCheckItem.Position.GetDisplayName();
            parameters.LeakCheckItem.Detail = "Moving Rotary Valve";
            RunStep(new MoveRotaryValve(Core, parameters));
        }

        private void RunLeakCheckItem(LeakCheckParameters parameters)
        {
            RunStep(new RunLeakCheck(Core, parameters));

            // A failed attempt with retries on waits for confirmation and returns, so the
            // open-valve prompt appears only after a pass or when retries are off.
            if (parameters.RetryFailedLeakChecks && parameters.IsLeakCheckRetry)
            {
                RunStep(new WaitForRetryConfirmation(Core, parameters));
                return;
            }

            if (parameters.UseStepByStepGuide)
            {
                RunStep(new WaitForUserToOpenCanisterValve(Core, parameters));
            }
        }

        #endregion Private Methods
    }
}

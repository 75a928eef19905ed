/*
 * Runs the repeating restrictor leak measurement. It opens the CS1200 to the grab-sample position
 * once, then loops. Each pass lets the user attach and move to position, records a flow rate,
 * shows it on the item as a leak rate, and waits at a repeat-or-stop prompt. The only exit is
 * IsCancelled becoming true, whether set by a failed CS1200 opening or by the sub-processes and
 * steps run inside the loop.
 */
using Belrador.Common.Modules.Sequence.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.CS1200Calibration.Process.SubProcesses;
using Norlanex.Modules.LeakCheck.Process.Parameters;
using Norlanex.Modules.LeakCheck.Process.Steps;
using System;
using Infrastructure = Norlanex.Infrastructure;

namespace Norlanex.Modules.LeakCheck.Process.SubProcesses
{
    internal sealed class RunRestrictorLeakCheck : E1900ProcessBase<LeakCheckParameters>
    {
        #region Internal Constructors

        internal RunRestrictorLeakCheck(CoreChannel core) : base(core, "LeakCheckProcess")
        { }

        #endregion Internal Constructors

        #region Protected Methods

        protected override bool PerformProcess(object arg)
        {
            var _Parameters = arg as LeakCheckParameters;
            // Any other argument type returns false without opening the CS1200.
            if (_Parameters == null)
            {
                return false;
            }

            OpenCS1200(_Parameters);

            // If OpenCS1200 already cancelled, the loop body never runs.
            while (_Parameters.IsCancelled == false)
            {
                RunSubProcess(new WaitToAttachAndMoveToPositionSubProcess(Core), _Parameters);
                RunSubProcess(new RecordFlowRateSubProcess(Core), _Parameters);
                // The flow rate is formatted to three decimals, so 0.04217 shows as "0.042 cc/min
                // leak rate".
                _Parameters.LeakCheckItem.Detail = _Parameters.LastRecordedFlowRate.ToString("N3") + " cc/min leak rate"; 
                RunStep(new RestrictorCheckWalkthrough(Core, _Parameters, "Press continue to repeat, Stop to abort..."));
            }
            return _Parameters.IsCancelled;
        }

        #endregion Protected Methods

        #region Private Methods

        private void OpenCS1200(LeakCheckParameters parameters)
        {
            if (parameters.IsCancelled)
            {
                return;
            }

            try
            {
                parameters.CS1200TargetPosition = Infrastructure.Enums.CS1200Positions.GrabSample;
                RunStep(new MoveCS1200ToPosition(Core, parameters));

                parameters.LeakCheckItem.Detail = "Opening CS1200";
                // Losing communication after the move cancels before the adjustment, which also
                // keeps the measurement loop from running.
                if (!Core.IsCommunicating)
                {
                    parameters.IsCancelled = true;
                    return;
                }

                RunStep(new AdjustCS1200(Core, parameters, true));
                parameters.LeakCheckItem.Detail = "CS1200 Open";
            }
            catch (Exception _Exception)
            {
                // Exceptions are shown, written to the core's log directory and turned into a
                // cancel.
                SetStatus(_Exception.Message);
                Belrador.Logging.DebugLog.WriteToLog(Core.LogDirectory, _Exception);
                parameters.IsCancelled = true;
            }
        }

        private void MoveRotaryValveToPosition(LeakCheckParameters parameters)
        {
            if(parameters.IsCancelled)
            {
                return;
            }
            if (Core.Configuration.GetChannelConfiguration(Core.Channel).UsesRotaryValve() == false)
            {
                return;
            }

            parameters.RotaryValveTargetPosition = Infrastructure.Enums.ChannelPosition.One.GetDisplayName(); //always use position one for decay check 
            parameters.LeakCheckItem.Detail = "Moving Rotary Valve";
            RunStep(new MoveRotaryValve(Core, parameters));
        }

        private void RunLeakCheckItem(LeakCheckParameters parameters)
        {
            RunStep(new RunLeakCheck(Core, parameters));

            if (parameters.RetryFailedLeakChecks && parameters.IsLeakCheckRetry)
            {
                RunStep(new WaitForRetryConfirmation(Core, parameters));
            }
        }

        #endregion Private Methods
    }
}

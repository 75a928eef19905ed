/*
 * Drives one channel's CS1200 to PositiveOff and adjusts it, then moves the rotary valve to target
 * "1.5" on eight-position channels only. Any exception from these steps is written to the debug
 * log and becomes IsCancelled = true instead of propagating. The step-status panel is reset before
 * and after. The result is parameters.IsCancelled, or true when the argument has the wrong type.
 */
namespace Norlanex.Modules.CS1200Calibration.Process.SubProcesses
{
    using System;

    using Belrador.Logging;
    using Norlanex.Infrastructure.Process;
    using Norlanex.Infrastructure.Process.Steps;
    using Norlanex.Modules.CS1200Calibration.Process.Parameters;
    using Norlanex.Models.Core;

using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;

    internal sealed class MoveToClosedPositionSubProcess : E1900ProcessBase<CS1200CalibrationParameters>
    {
        internal MoveToClosedPositionSubProcess(CoreChannel core) :
            base(core, E1900Processes.CS1200CalibrationProcess.ToString())
        {
        }

        protected override bool PerformProcess(object arg)
        {
            if (!(arg is CS1200CalibrationParameters parameters))
            {
                return true;
            }

            //// Set up.
            parameters.StepStatusController.ResetAll();

            //// Steps.
            try
            {
                // The target is stored on the shared parameters before the move step is built from
                // them.
                parameters.CS1200TargetPosition = CS1200Positions.PositiveOff;
                this.RunStep(new MoveCS1200ToPosition(this.Core, parameters), true);
                this.RunStep(new AdjustCS1200(this.Core, parameters, true), true);

                // Set on every channel, though the valve is moved only when the channel has eight
                // positions.
                parameters.RotaryValveTargetPosition = "1.5";

                if (parameters.Configuration.GetChannelConfiguration(this.Channel).NumberOfPositions == NumberOfPositions.Eight)
                {
                    this.RunStep(new MoveRotaryValve(this.Core, parameters), true);
                }
            }
            catch (Exception ex)
            {
                // The remaining steps after the failing one do not run.
                DebugLog.WriteToLog(this.Core.LogDirectory, ex);
                parameters.IsCancelled = true;
            }

            //// Clean Up
            parameters.StepStatusController.ResetAll();
            return parameters.IsCancelled;
        }
    }
}

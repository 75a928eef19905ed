/*
 * Waits for the attachment, then moves the rotary valve to the calibration position. The
 * position's display name is used as the valve target, and the move is logged in the parameters
 * before the step runs. Exceptions are logged and become cancellation. The IsCancelled flag is
 * returned, and an argument that is not calibration parameters returns true.
 */
using System;
using Belrador.Logging;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.PositionSensorCalibration.Process.Steps;

namespace Norlanex.Modules.PositionSensorCalibration.Process.SubProcesses
{
    internal sealed class WaitToAttachAndMoveToPositionSubProcess : E1900ProcessBase<PositionSensorCalibrationParameters>
    {
        internal WaitToAttachAndMoveToPositionSubProcess(CoreChannel core) : base(core, "PositionSensorCalibrationProcess") { }

        protected override bool PerformProcess(object arg)
        {
            var parameters = arg as PositionSensorCalibrationParameters;
            if (parameters == null) return true;
            try
            {
                RunStep(new WaitToAttach(Core, parameters));
                // The target is the display text of the position, and the log entry and
                // MoveRotaryValve both read it from the parameters.
                parameters.RotaryValveTargetPosition = parameters.Position.GetDisplayName();
                parameters.AddEntryToLog($"Moving rotary valve to Position {parameters.RotaryValveTargetPosition}");
                RunStep(new MoveRotaryValve(Core, parameters));
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Core.LogDirectory, ex);
                parameters.IsCancelled = true;
            }
            return parameters.IsCancelled;
        }
    }
}

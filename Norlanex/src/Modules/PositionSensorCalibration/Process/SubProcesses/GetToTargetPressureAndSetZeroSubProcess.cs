/*
 * Drives the pressure to the zero-calibration target and then sets the position sensor zero. A
 * cached increase-pressure position is applied first, if there is one. The code then loops up to
 * fifteen times, taking a stable reading before each wait so the allowed rate fits the remaining
 * gap. Reaching the target caches the current position as the increase-pressure position. A
 * stalled pressure may record a new stop-flow position before opening further. These cached
 * positions are shared through the parameters with later runs and with SetCS1200ToClosed.
 */
using System;
using Belrador.Logging;
using Norlanex.Infrastructure.Process;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.PositionSensorCalibration.Process.Steps;

namespace Norlanex.Modules.PositionSensorCalibration.Process.SubProcesses
{
    internal sealed class GetToTargetPressureAndSetZeroSubProcess : E1900ProcessBase<PositionSensorCalibrationParameters>
    {
        private const int MAX_PRESSURE_NOT_INCREASING_ATTEMPTS = 15;

        internal GetToTargetPressureAndSetZeroSubProcess(CoreChannel core) : base(core, "PositionSensorCalibrationProcess") { }

        protected override bool PerformProcess(object arg)
        {
            var parameters = arg as PositionSensorCalibrationParameters;
            if (parameters == null) return true;
            try
            {
                if (parameters.IncreasePressurePosition.HasValue)
                {
                    GoToIncreasePressurePosition(parameters);
                }

                WaitForTargetPressureAndOpenFurtherIfNoPressureIncrease(parameters);

                RunStep(new GetStablePressureReading(Core, parameters));
                // The zero is set from the stable reading taken after the loop has closed the
                // valve or used up its tries.
                RunStep(new SetPositionSensorZero(Core, parameters));
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Core.LogDirectory, ex);
                parameters.IsCancelled = true;
            }
            return parameters.IsCancelled;
        }

        private void GoToIncreasePressurePosition(PositionSensorCalibrationParameters parameters)
        {
            RunStep(new SetCS1200ToIncreasePressurePosition(Core, parameters));
            RunStep(new AdjustCS1200(Core, parameters, displayStatusMessage: true));
        }

        private void SetStopFlowPosition(PositionSensorCalibrationParameters parameters)
        {
            // A stop-flow position is recorded only when the current position has been flagged as
            // no-flow.
            if (!parameters.CurrentPositionIsNoFlow) return;

            if (!parameters.StopFlowPosition.HasValue)
            {
                parameters.StopFlowPosition = Core.CurrentCS1200Position;
                return;
            }

            // This keeps the highest no-flow position seen. If the stored value is 8000 and the
            // current position is 9000, it becomes 9000; a current position of 7000 leaves it at
            // 8000.
            if (parameters.StopFlowPosition.Value < Core.CurrentCS1200Position)
            {
                parameters.StopFlowPosition = Core.CurrentCS1200Position;
            }
        }

        private void UpdateCachedIncreasePressurePositionIfNeeded(PositionSensorCalibrationParameters parameters)
        {
            // In either case the cached value ends up equal to the current position, which is
            // where the target was reached.
            if (!parameters.IncreasePressurePosition.HasValue ||
                Core.CurrentCS1200Position != parameters.IncreasePressurePosition.Value)
            {
                parameters.IncreasePressurePosition = Core.CurrentCS1200Position;
            }
        }

        private void SetTargetPsiPerMinute(PositionSensorCalibrationParameters parameters)
        {
            // This gap decides the allowed rate: more than 6 psi gives 2 psi/min, more than 2
            // gives 1, otherwise 0.5. For example, a target of 10 with a reading of 14.5 is a gap
            // of 4.5, which gives 1 psi/min.
            var pressureDiff = Math.Abs(parameters.TargetPressure - parameters.FPPressureReading);
            if (pressureDiff > 6)
            {
                parameters.TargetPsiPerMinute = 2;
                return;
            }

            if (pressureDiff > 2)
            {
                parameters.TargetPsiPerMinute = 1;
                return;
            }

            parameters.TargetPsiPerMinute = .5;
        }

        private void WaitForTargetPressureAndOpenFurtherIfNoPressureIncrease(
            PositionSensorCalibrationParameters parameters)
        {
            // A cancellation left by an earlier subprocess skips all valve movement here, but
            // PerformProcess still runs the final reading and zero step.
            if (parameters.IsCancelled) return;

            var tries = 0;
            while (tries < MAX_PRESSURE_NOT_INCREASING_ATTEMPTS)
            {
                tries += 1;
                // A fresh reading each try keeps SetTargetPsiPerMinute working from the current
                // pressure rather than the first one.
                RunStep(new GetStablePressureReading(Core, parameters));
                SetTargetPsiPerMinute(parameters);
                RunStep(new WaitForTargetPressure(Core, parameters));

                if (parameters.IsAtTargetPressure)
                {
                    UpdateCachedIncreasePressurePositionIfNeeded(parameters);
                    RunStep(new SetCS1200ToClosed(Core, parameters));
                    RunStep(new AdjustCS1200(Core, parameters, displayStatusMessage: true));
                    return;
                }

                if (!parameters.IsPressureIncreasing)
                {
                    // The stop-flow position is updated before opening, so it records the position
                    // where the pressure stalled.
                    SetStopFlowPosition(parameters);
                    RunStep(new SetCS1200ToOpen(Core, parameters));
                    RunStep(new AdjustCS1200(Core, parameters, displayStatusMessage: true));
                }
            }
        }
    }
}

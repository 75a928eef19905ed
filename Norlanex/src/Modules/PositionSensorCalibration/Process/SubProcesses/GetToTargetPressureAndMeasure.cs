/*
 * Drives the pressure to the current target and records each uncalibrated item's psid there. If an
 * increase-pressure position is cached, the valve moves there first. The code then loops up to ten
 * times: wait for the target, close once it is reached, and open further when the pressure stops
 * rising. After the loop, a stable reading is taken and stored as psid. Failures are logged and
 * become cancellation, which is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrador.Logging;
using Norlanex.Infrastructure.Process;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.PositionSensorCalibration.Process.Steps;

namespace Norlanex.Modules.PositionSensorCalibration.Process.SubProcesses
{
    internal sealed class GetToTargetPressureAndMeasure : E1900ProcessBase<PositionSensorCalibrationParameters>
    {
        private const int MAX_PRESSURE_NOT_INCREASING_ATTEMPTS = 10;

        internal GetToTargetPressureAndMeasure(CoreChannel core) : base(core, "PositionSensorCalibrationProcess") { }

        protected override bool PerformProcess(object arg)
        {
            var parameters = arg as PositionSensorCalibrationParameters;
            if (parameters == null) return true;
            try
            {
                // Without a cached position, the loop starts from wherever the valve already is.
                if (parameters.IncreasePressurePosition.HasValue)
                {
                    GoToIncreasePressurePosition(parameters);
                }

                // If the target is not reached within ten tries, the loop just ends with the valve
                // left where it is, and the stable reading and psid store still run.
                WaitForTargetPressureAndOpenFurtherIfNoPressureIncrease(parameters);

                RunStep(new GetStablePressureReading(Core, parameters));
                StorePsidResult(parameters);
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Core.LogDirectory, ex);
                parameters.IsCancelled = true;
            }
            return parameters.IsCancelled;
        }

        private void StorePsidResult(PositionSensorCalibrationParameters parameters)
        {
            var itemsNeedingCalibration = new List<Models.PositionSensorCalibrationItem>(
                parameters.CalibrationItems.Where(q => !q.IsCalibrationDone));
            
            // The target is truncated to an int before it is stored; a target of 14.7 is passed as
            // 14.
            itemsNeedingCalibration.ForEach(
                q => q.SetPsidByTargetPressureReading((int)parameters.TargetPressure, parameters.FPPressureReading));
        }

        private void GoToIncreasePressurePosition(PositionSensorCalibrationParameters parameters)
        {
            RunStep(new SetCS1200ToIncreasePressurePosition(Core, parameters));
            RunStep(new AdjustCS1200(Core, parameters, displayStatusMessage: true));
        }

        private void WaitForTargetPressureAndOpenFurtherIfNoPressureIncrease(PositionSensorCalibrationParameters parameters)
        {
            var tries = 0;
            // A try where the pressure is still rising but has not reached the target runs another
            // wait without moving the valve.
            while (tries < MAX_PRESSURE_NOT_INCREASING_ATTEMPTS)
            {
                tries += 1;
                RunStep(new WaitForTargetPressure(Core, parameters));

                if (parameters.IsAtTargetPressure)
                {
                    // Reaching the target ends the loop with the valve closed to its stop-flow
                    // position, so the following stable reading is taken with no flow.
                    RunStep(new SetCS1200ToClosed(Core, parameters));
                    RunStep(new AdjustCS1200(Core, parameters, displayStatusMessage: true));
                    return;
                }

                if (!parameters.IsPressureIncreasing)
                {
                    // Only a stalled pressure opens the valve further; the step size comes from
                    // SetCS1200ToOpen.
                    RunStep(new SetCS1200ToOpen(Core, parameters));
                    RunStep(new AdjustCS1200(Core, parameters, displayStatusMessage: true));
                }
            }
        }
    }
}

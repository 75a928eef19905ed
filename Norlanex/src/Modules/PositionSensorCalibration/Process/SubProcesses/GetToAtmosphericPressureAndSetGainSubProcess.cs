/*
 * Brings the channel to atmospheric pressure and sets the position sensor gain. The valve is
 * half-opened, the pressure is awaited slowly at atmospheric, the valve is closed, and a stable
 * reading is taken. That reading becomes both the target and, on the first run, the cached actual
 * atmospheric pressure. Any exception is logged and turns into cancellation. The return value is
 * the shared IsCancelled flag, and a wrong argument type counts as cancelled.
 */
using System;
using Belrador.Logging;
using Norlanex.Infrastructure.Process;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.PositionSensorCalibration.Process.Steps;

namespace Norlanex.Modules.PositionSensorCalibration.Process.SubProcesses
{
    internal sealed class GetToAtmosphericPressureAndSetGainSubProcess : E1900ProcessBase<PositionSensorCalibrationParameters>
    {
        internal GetToAtmosphericPressureAndSetGainSubProcess(CoreChannel core) : base(core, "PositionSensorCalibrationProcess") { }

        protected override bool PerformProcess(object arg)
        {
            var parameters = arg as PositionSensorCalibrationParameters;
            if (parameters == null) return true;
            try
            {
                RunStep(new SetCS1200ToHalfOpen(Core, parameters));
                RunStep(new AdjustCS1200(Core, parameters, displayStatusMessage: true));

                // A cached atmospheric reading from an earlier run takes precedence over the
                // channel's AtmospherePsia.
                if (!parameters.ActualAtmosphericPsia.HasValue)
                {
                    parameters.TargetPressure = Core.AtmospherePsia;
                }
                else
                {
                    parameters.TargetPressure = parameters.ActualAtmosphericPsia.Value;
                }

                // The slow 0.01 psi/min rate and the atmosphere flag are set only for this wait.
                // The flag is cleared right afterwards so that later waits treat their targets
                // normally.
                parameters.TargetPsiPerMinute = .01;
                parameters.IsTargetPressureAtmosphere = true;
                RunStep(new WaitForTargetPressure(Core, parameters));
                parameters.IsTargetPressureAtmosphere = false;

                RunStep(new SetCS1200ToClosed(Core, parameters));
                RunStep(new AdjustCS1200(Core, parameters, displayStatusMessage: true));

                // Wait for pressure to stabilize before setting position sensors
                RunStep(new GetStablePressureReading(Core, parameters));
                
                // For atmospheric pressure, target becomes the stable FP reading
                parameters.TargetPressure = parameters.FPPressureReading;

                // This only fills in the value when it is missing, so later runs keep the first
                // measured atmosphere.
                CacheAtmosphericPsiaAndCurrentPosition(parameters);
                RunStep(new SetPositionSensorGain(Core, parameters));
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Core.LogDirectory, ex);
                // Setting the flag here is what the caller sees, because the method returns
                // IsCancelled.
                parameters.IsCancelled = true;
            }
            return parameters.IsCancelled;
        }

        private void CacheAtmosphericPsiaAndCurrentPosition(PositionSensorCalibrationParameters parameters)
        {
            if (!parameters.ActualAtmosphericPsia.HasValue)
            {
                // Use the FP reading which is now the actual atmospheric pressure
                parameters.ActualAtmosphericPsia = parameters.FPPressureReading;
            }
        }
    }
}

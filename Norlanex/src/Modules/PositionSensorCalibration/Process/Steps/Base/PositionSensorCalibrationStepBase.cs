/*
 * Shared base for the calibration steps: it exposes the live pressure reading and copies status
 * and error text into the calibration log kept on the parameters.
 */
using BelradorFP.Modules.RX63N;
using Norlanex.Infrastructure.Process.Steps.Base;
using Norlanex.Models.Core.Base;

namespace Norlanex.Modules.PositionSensorCalibration.Process.Steps.Base
{
    internal abstract class PositionSensorCalibrationStepBase : StepBase<PositionSensorCalibrationParameters>
    {
        internal PositionSensorCalibrationStepBase(CoreChannelBase core, PositionSensorCalibrationParameters parameters)
            : base(core, parameters)
        {

        }

        /// <summary>
        /// Casts on every read, so a FlowProfessor of another controller type throws
        /// InvalidCastException here.
        /// </summary>
        protected double FPPressure => ((RX63NController)FlowProfessor).Psia;

        protected override bool SetError(string value)
        {
            Parameters.AddEntryToLog(value);
            return base.SetError(value);
        }

        protected void SetStatusAndAddToLog(string value)
        {
            SetStatus(value);
            Parameters.AddEntryToLog(value);
        }
    }
}

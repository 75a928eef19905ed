/*
 * Sets the CS1200 target to the stop-flow position in a single tick, then stops the timer. If no
 * stop-flow position has been recorded, it falls back to 2000 steps past PositiveOffStepPosition.
 * That default is written into the shared parameters, so later closing steps reuse it unless
 * something else sets it.
 */
using Norlanex.Modules.PositionSensorCalibration.Process.Steps.Base;

namespace Norlanex.Modules.PositionSensorCalibration.Process.Steps
{
    internal sealed class SetCS1200ToClosed : PositionSensorCalibrationStepBase
    {
        public SetCS1200ToClosed(Norlanex.Models.Core.Base.CoreChannelBase core,
            PositionSensorCalibrationParameters parameters) : base(core, parameters) { }

        protected override bool Start()
        {
            SetStatusAndAddToLog("Closing CS1200...");

            if (!Parameters.StopFlowPosition.HasValue)
            {
                Parameters.StopFlowPosition = FlowProfessor.PositiveOffStepPosition + 2000;
            }

            return base.Start();
        }

        protected override void Tick()
        {
            SetCS1200TargetPosition(Parameters.StopFlowPosition.Value);
            base.StopTimer();
        }
    }
}

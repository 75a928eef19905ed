/*
 * Sets the CS1200 target to 1000 steps below MaxStepPosition in a single tick and stops the timer.
 * In the subprocesses shown, this step is followed by AdjustCS1200, which runs after the target is
 * set.
 */
using Norlanex.Modules.PositionSensorCalibration.Process.Steps.Base;

namespace Norlanex.Modules.PositionSensorCalibration.Process.Steps
{
    internal sealed class SetCS1200ToHalfOpen : PositionSensorCalibrationStepBase
    {
        public SetCS1200ToHalfOpen(Norlanex.Models.Core.Base.CoreChannelBase core,
            PositionSensorCalibrationParameters parameters) : base(core, parameters) { }

        protected override bool Start()
        {
            SetStatusAndAddToLog("Opening CS1200 to atmosphere...");
            return base.Start();
        }

        protected override void Tick()
        {
            SetCS1200TargetPosition(FlowProfessor.MaxStepPosition - 1000);
            base.StopTimer();
        }
    }
}

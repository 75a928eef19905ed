/*
 * Sets the CS1200 target to the cached increase-pressure position in a single tick and stops the
 * timer. The position is read with .Value, which throws if it is unset; the subprocesses shown run
 * this step only after checking HasValue.
 */
using Norlanex.Modules.PositionSensorCalibration.Process.Steps.Base;

namespace Norlanex.Modules.PositionSensorCalibration.Process.Steps
{
    internal sealed class SetCS1200ToIncreasePressurePosition : PositionSensorCalibrationStepBase
    {
        public SetCS1200ToIncreasePressurePosition(Norlanex.Models.Core.Base.CoreChannelBase core, 
            PositionSensorCalibrationParameters parameters) :base(core, parameters) { }

        protected override bool Start()
        {
            SetStatusAndAddToLog("Opening CS1200 to increase pressure...");
            return base.Start();
        }

        protected override void Tick()
        {
            SetCS1200TargetPosition(Parameters.IncreasePressurePosition.Value);
            base.StopTimer();
        }
    }
}

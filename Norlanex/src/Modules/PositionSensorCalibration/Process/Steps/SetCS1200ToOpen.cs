/*
 * Opens the CS1200 further by a step interval that depends on how open it already is, then stops
 * the timer after one tick. The further open it is, the smaller the increment, which gives finer
 * control near the top of the range.
 */
using Norlanex.Modules.PositionSensorCalibration.Process.Steps.Base;

namespace Norlanex.Modules.PositionSensorCalibration.Process.Steps
{
    internal sealed class SetCS1200ToOpen : PositionSensorCalibrationStepBase
    {
        private int _StepInterval;
        public SetCS1200ToOpen(Norlanex.Models.Core.Base.CoreChannelBase core,
            PositionSensorCalibrationParameters parameters) : base(core, parameters) { }

        protected override bool Start()
        {
            // The interval is chosen once, at Start: above 15000 steps it is 500, above 10000 it
            // is 1000, otherwise 2000. For example, a valve at 12000 gets a target of 13000.
            if (FlowProfessor.CurrentStepPosition > 15000)
            {
                _StepInterval = 500;
            }
            else if (FlowProfessor.CurrentStepPosition > 10000)
            {
                _StepInterval = 1000;
            }
            else
            {
                _StepInterval = 2000;
            }

            SetStatusAndAddToLog($"Opening CS1200 {_StepInterval.ToString()} steps...");
            return base.Start();
        }

        protected override void Tick()
        {
            // The target is relative to the position read at Tick, not the one read in Start.
            SetCS1200TargetPosition(FlowProfessor.CurrentStepPosition + _StepInterval);
            base.StopTimer();
        }
    }
}

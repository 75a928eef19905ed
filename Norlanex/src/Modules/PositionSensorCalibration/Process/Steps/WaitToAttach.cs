/*
 * Pauses calibration while the operator connects tubing. Start logs the instructions, puts a
 * prompt on the first calibration item, sets the channel's current position and shows the skip
 * control, which Finish and OnTimeOut hide again. Tick only sounds an alert now and then.
 */
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Core.Base;
using Norlanex.Modules.PositionSensorCalibration.Process.Steps.Base;
using System.Linq;

namespace Norlanex.Modules.PositionSensorCalibration.Process.Steps
{
    internal sealed class WaitToAttach : PositionSensorCalibrationStepBase
    {
        private const int ALERT_DELAY_TRIGGER = 6;

        private int _AlertDelayCount;

        public WaitToAttach(CoreChannelBase core, PositionSensorCalibrationParameters parameters)
            : base(core, parameters)
        {

        }

        protected override bool Start()
        {
            SetStatusAndAddToLog($"Connect calibration tubing from CAL 1 to Position {Parameters.Position.GetDisplayName()}");
            SetStatusAndAddToLog("Press continue when ready...");
            // First throws InvalidOperationException when CalibrationItems is empty.
            Parameters.CalibrationItems.First().Status = "Press continue when ready...";
            ChannelPressure.SetCurrentPosition(Parameters.Position);
            SetIsSkipVisible(true);
            return base.Start();
        }

        protected override void OnTimeOut()
        {
            SetIsSkipVisible(false);
            base.OnTimeOut();
        }

        protected override bool Finish()
        {
            SetIsSkipVisible(false);
            Parameters.CalibrationItems.First().Status = "Calibrating Sensor...";
            return base.Finish();
        }

        protected override void Tick()
        {
            _AlertDelayCount++;
            // Ticks 1 to 6 return and the seventh plays the alert and resets the count, so the
            // alert repeats on every seventh Tick.
            if (_AlertDelayCount <= ALERT_DELAY_TRIGGER)
            {
                return;
            }
            _AlertDelayCount = 0;
            PlayAlertSound();
        }
    }
}

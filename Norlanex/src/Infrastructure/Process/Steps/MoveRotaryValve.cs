/*
 * Turns the rotary valve to the position named in the parameters. It resets the valve controller
 * at start, then polls it each tick until SetPosition reports the target reached. With the timeout
 * disabled, only that report ends the step. Finish raises the positive-off verification reset and
 * returns true without calling the base Finish.
 */
using System.Diagnostics;

using Norlanex.Models.Core.Base;
using Norlanex.Infrastructure.Process.Parameters;
using Norlanex.Infrastructure.Process.Steps.Base;
using BelradorFP.Enums;
using BelradorFP.Events.StepStatus;
using BelradorFP.Modules.RX63N;

namespace Norlanex.Infrastructure.Process.Steps
{
    internal sealed class MoveRotaryValve : StepBase<ProcessParametersBase>
    {
        public MoveRotaryValve(CoreChannelBase core, ProcessParametersBase parameters)
            : base(core, parameters)
        {
            IsTimeOutEnabled = false;
        }

        protected override bool Finish()
        {
            RaiseResetPositiveOffVerification();
            return true;
        }

        protected override bool Skip()
        {
            SetStatus("Skipping");
            return true;
        }

        protected override bool Start()
        {
            RotaryValveController.Reset();
            return true;
        }

        protected override void Tick()
        {
            SetStatus(RotaryValveController.ValveStatusMessage);

            if (RotaryValveController.SetPosition(RotaryValveController.RotaryPositions.GetPosition(Parameters.RotaryValveTargetPosition)) == false) { return; }

            StopTimer();
        }
    }
}

/*
 * Single-tick step that switches the intake pump on and at once stops its timer, so it moves on
 * without waiting for any confirmation from the pump.
 */
using System.Diagnostics;

using Belrador.Common.Utils;
using Norlanex.Models.Core.Base;
using Norlanex.Infrastructure.Process.Parameters;
using Norlanex.Infrastructure.Process.Steps.Base;
using BelradorFP.Enums;
using BelradorFP.Events.StepStatus;
using BelradorFP.Modules.RX63N;

namespace Norlanex.Infrastructure.Process.Steps
{
    internal sealed class TurnOnIntakePump : StepBase<ProcessParametersBase>
    {
        public TurnOnIntakePump(CoreChannelBase core, ProcessParametersBase parameters)
            :base(core, parameters)
        {
        }

        protected override void Tick()
        {
            IntakePump.TurnOn();

            StopTimer();
        }
    }
}

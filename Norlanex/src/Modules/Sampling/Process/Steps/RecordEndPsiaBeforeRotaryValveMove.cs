/*
 * Stores the sample pressure read on its tick as the diagnostic end pressure before the rotary
 * valve move, then stops its timer; the timeout is disabled.
 */
using Norlanex.Models.Core.Base;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps.Base;

namespace Norlanex.Modules.Sampling.Process.Steps
{
    internal sealed class RecordEndPsiaBeforeRotaryValveMove : SamplingStepBase
    {
        internal RecordEndPsiaBeforeRotaryValveMove(CoreChannelBase core, SamplingParameters parameters) : base(core, parameters)
        {
            IsTimeOutEnabled = false;
        }

        protected override void Tick()
        {
            Parameters.SamplingDiagnosticData.EndPressureBeforeRotaryValveMove = SamplePressure;
            StopTimer();
        }
    }
}

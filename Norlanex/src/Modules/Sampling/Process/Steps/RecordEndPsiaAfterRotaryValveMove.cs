/*
 * Stores the sample pressure read on its tick as the diagnostic end pressure after the rotary
 * valve move, then stops its timer; the timeout is disabled.
 */
using Norlanex.Models.Core.Base;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps.Base;

namespace Norlanex.Modules.Sampling.Process.Steps
{
    internal sealed class RecordEndPsiaAfterRotaryValveMove : SamplingStepBase
    {
        internal RecordEndPsiaAfterRotaryValveMove(CoreChannelBase core, SamplingParameters parameters) : base(core, parameters)
        {
            IsTimeOutEnabled = false;
        }

        protected override void Tick()
        {
            Parameters.SamplingDiagnosticData.EndPressureAfterRotaryValveMove = SamplePressure;
            StopTimer();
        }
    }
}

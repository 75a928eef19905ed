/*
 * Stores the sample pressure as the diagnostic start pressure after the CS1200 opens, then stops
 * its timer. On a sample restart the stored value is left unchanged.
 */
using Norlanex.Models.Core.Base;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps.Base;

namespace Norlanex.Modules.Sampling.Process.Steps
{
    internal sealed class RecordStartPsia : SamplingStepBase
    {
        internal RecordStartPsia(CoreChannelBase core, SamplingParameters parameters) : base(core, parameters)
        {
            IsTimeOutEnabled = false;
        }

        protected override void Tick()
        {
            if (!Parameters.IsSampleRestart)
            {
                Parameters.SamplingDiagnosticData.StartPressureAfterCS1200Open = SamplePressure;
            }

            StopTimer();
        }
    }
}

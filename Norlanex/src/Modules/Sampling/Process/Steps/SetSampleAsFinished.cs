/*
 * Finishes a sample once the pressure has settled. Start begins a wait timer. Ticks do nothing
 * until more than five seconds have passed. Then the final pressure is recorded, a sample below
 * the minimum end pressure is marked as under target, the active flags are cleared, and the volume
 * is added to the logged total. The timer is then stopped so that this runs once.
 */
using Belrador.Common.Utils;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps.Base;
using Norlanex.Models.Core.Base;

namespace Norlanex.Modules.Sampling.Process.Steps
{
    internal sealed class SetSampleAsFinished : SamplingStepBase
    {
        internal SetSampleAsFinished(CoreChannelBase core, SamplingParameters parameters) : base(core, parameters)
        {
            IsTimeOutEnabled = false;
        }

        #region Members

        //---------------------------------------------------------------------------
        private const double STABILIZE_WAIT_SECS = 5;
        private readonly BelradorStopwatch _WaitTimer = new BelradorStopwatch();

        //---------------------------------------------------------------------------
        protected override bool Start()
        {
            // The timer is started before the base Start, so the five-second settling wait is
            // counted from the start of this step.
            _WaitTimer.Start();
            return base.Start();
        }

        //---------------------------------------------------------------------------
        protected override void Tick()
        {
            // Every tick until the wait ends returns here without recording anything.
            if (!GetIsEndPressureStable()) return;

            Parameters.SampleDataLogHelper.RecordEndPsia(SamplePressure);
            Parameters.SamplingDiagnosticData.EndPressureAfterCS1200Close = SamplePressure;

            // The reading is compared with the configured minimum, not with SampleTargetEndPsia. A
            // reading equal to MinEndPsia is not marked as under target.
            if (SamplePressure < Parameters.ChannelConfiguration.MinEndPsia)
            {
                Parameters.IsSampleUnderTarget = true;
            }

            IsSamplingLEDOn = false;
            IsChannelActive = false;
            Parameters.SystemLogItem.WasSampling = false;
            // The volume is converted from millilitres to litres. For example, 2500 mL adds 2.5 to
            // the total.
            Parameters.SystemLogItem.IncrementTotalLitersFlowed(Parameters.CurrentVolumeFilledML / 1000.0);

            if (Parameters.ChannelConfiguration.IsSixteenPosition())
            {
                Parameters.Sample.DisablePressureUpdates();
            }

            StopTimer();
        }

        //---------------------------------------------------------------------------
        private bool GetIsEndPressureStable()
        {
            // The check is strictly greater than, so exactly 5.0 s still counts as unstable.
            if (_WaitTimer.Elapsed.TotalSeconds > STABILIZE_WAIT_SECS) return true;

            return false;
        }

        #endregion

    }
}

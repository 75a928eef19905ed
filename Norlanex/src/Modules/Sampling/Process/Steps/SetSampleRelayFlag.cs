/*
 * Marks the channel as sampling in a single tick. It sets the IsSampling parameter and publishes
 * the relay flag change with the channel name. It also records the sample pressure as the start
 * pressure after the rotary valve move, to match the pressure that SetSampleAsActive stored before
 * the move.
 */
using Norlanex.Infrastructure.Events;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps.Base;
using Norlanex.Models.Core.Base;

namespace Norlanex.Modules.Sampling.Process.Steps
{
    internal sealed class SetSampleRelayFlag : SamplingStepBase
    {
        internal SetSampleRelayFlag(CoreChannelBase core, SamplingParameters parameters) : base(core, parameters)
        {
            IsTimeOutEnabled = false;
        }

        #region Members

        //---------------------------------------------------------------------------
        private void RaiseRelayFlagChanged(bool value)
        {
            // Without an event aggregator the flag is still set in the parameters, but no event is
            // published.
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<RelayFlagChangedEvent>().Publish(new RelayFlagChangedEventArgs(value, ChannelName));
            }
        }

        //---------------------------------------------------------------------------
        protected override void Tick()
        {
            SetRelayActiveFlagTrue();

            // Read after the flag is set, in the same tick, as the pressure after the valve move.
            // The timer then stops, so only this one reading is taken.
            Parameters.SamplingDiagnosticData.StartPressureAfterRotaryValveMove = SamplePressure;

            StopTimer();
        }

        //---------------------------------------------------------------------------
        private void SetRelayActiveFlagTrue()
        {
            Parameters.IsSampling = true;
            RaiseRelayFlagChanged(true);
        }

        #endregion

    }
}

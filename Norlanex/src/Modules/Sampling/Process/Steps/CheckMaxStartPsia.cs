/*
 * Reads the sample pressure once per tick for ten ticks and counts how many readings exceed the
 * channel's maximum allowed start pressure. On the tenth tick it records that tick's reading as
 * the start pressure and stops its timer. If more than five readings were high, the sample is put
 * into its above-start-pressure state. That state and its notes are then saved as the abort state,
 * and the run is marked cancelled. The step's timeout is disabled.
 */
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Core.Base;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps.Base;

namespace Norlanex.Modules.Sampling.Process.Steps
{
    internal sealed class CheckMaxStartPsia : SamplingStepBase
    {
        private const int CHECK_ATTEMPTS = 10;
        /// <summary>
        /// The count must be strictly greater than this, so six or more high readings out of ten
        /// fail the check, while exactly five passes.
        /// </summary>
        private const int MAX_ABOVE_START_PSIA_COUNT = 5;
        private int _CheckCount;
        private int _PsiaAboveStartMaxCnt;

        internal CheckMaxStartPsia(CoreChannelBase core, SamplingParameters parameters) : base(core, parameters)
        {
            IsTimeOutEnabled = false;
        }

        protected override bool Start()
        {
            ClearStatusAndError();
            return true;
        }

        protected override void Tick()
        {
            _CheckCount++;
            if (SamplePressure > Parameters.ChannelConfiguration.MaxAllowedStartPsia)
            {
                _PsiaAboveStartMaxCnt++;
            }

            if (!GetHasMaxCheckAttemptsOccurred())
            {
                return;
            }

            SampleDataLogHelper.RecordStartPsia(SamplePressure);
            if (GetIsPsiaAboveStartMax())
            {
                SetSampleToAboveMaxStartPsiaError();
            }

            StopTimer();
        }

        private bool GetHasMaxCheckAttemptsOccurred()
        {
            if (_CheckCount < CHECK_ATTEMPTS)
            {
                return false;
            }

            return true;
        }

        private bool GetIsPsiaAboveStartMax()
        {
            if (_PsiaAboveStartMaxCnt > MAX_ABOVE_START_PSIA_COUNT)
            {
                return true;
            }

            return false;
        }

        private void SetSampleToAboveMaxStartPsiaError()
        {
            Parameters.Sample.SetAboveStartPsiaState();
            Parameters.AbortChannelState = Parameters.Sample.ChannelStatus;
            Parameters.AbortNotes = Parameters.Sample.Notes;
            Parameters.IsCancelled = true;
        }
    }
}

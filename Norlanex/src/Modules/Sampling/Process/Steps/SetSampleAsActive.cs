/*
 * Makes a sample active in a single tick. If the sample has no start time, it is given one, and
 * its duration is filled in. For eight-position channels, the pressure module is pointed at the
 * sample's position. Initial parameters are logged, the sampling state is set for fresh samples,
 * the LED and channel-active flags are raised, and the system log and diagnostics are updated.
 * Then the timer is stopped so that the step runs only once.
 */
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps.Base;
using Norlanex.Modules.Sequence.Models;
using Norlanex.Models.Core.Base;
using System;

namespace Norlanex.Modules.Sampling.Process.Steps
{
    internal sealed class SetSampleAsActive : SamplingStepBase
    {
        internal SetSampleAsActive(CoreChannelBase core, SamplingParameters parameters) : base(core, parameters)
        {
            IsTimeOutEnabled = false;
        }

        #region Members

        //---------------------------------------------------------------------------
        private void AutoScheduleSampleIfNecessary()
        {
            // A start time that has already been set is kept, whether the sample is a restart or
            // was scheduled in advance.
            if (!Parameters.Sample.StartTime.HasValue)
            {
                DateTime retval;

                if (Parameters.MinutesSinceLastStart.HasValue)
                {
                    if (Parameters.LastStartTime.HasValue)
                    {
                        int tryCount = 0;
                        retval = Parameters.LastStartTime.Value;
                        // Steps forward from the last start by the interval until the time is no
                        // longer in the past. For example, a last start of 08:00, an interval of
                        // 60 and a current time of 10:30 give 09:00, then 10:00, then 11:00, which
                        // is used.
                        retval = retval.AddMinutes(Parameters.MinutesSinceLastStart.Value);
                        // A zero or negative interval never moves the time forward, so the loop
                        // runs all ten times and the fallback below is used.
                        while ((retval < System.DateTime.Now) && (tryCount < 10))
                        {
                            retval = retval.AddMinutes(Parameters.MinutesSinceLastStart.Value);
                            tryCount++;
                        }

                        // Accepts the first value plus up to nine extra intervals. A time first
                        // reached on the tenth step leaves tryCount at 10 and falls back.
                        if ((retval >= System.DateTime.Now) && (tryCount < 10))
                        {
                            Parameters.Sample.StartTime = retval;
                        }
                        else
                        {
                            // The fallback starts one minute after the pre-flush duration. With 5
                            // minutes of pre-flush this is 6 minutes from now, which leaves
                            // CountdownToStart about one minute to count before its flush
                            // threshold.
                            Parameters.Sample.StartTime = System.DateTime.Now.AddMinutes(Parameters.PreFlushDurationMins + 1);
                        }
                    }
                    else
                    {
                        Parameters.Sample.StartTime = System.DateTime.Now.AddMinutes(Parameters.PreFlushDurationMins + 1);
                    }
                }
                else
                {
                    Parameters.Sample.StartTime = System.DateTime.Now.AddMinutes(Parameters.PreFlushDurationMins + 1);
                }
            }

            if (Parameters.ChannelConfiguration.IsGrabSampleModeEnabled)
            {
                // Grab-sample mode always forces 60 minutes, overriding any stored duration.
                // Otherwise a default is used only when the duration is zero or negative.
                Parameters.Sample.DurationMinutes = 60;
            }
            else if (Parameters.Sample.DurationMinutes <= 0)
            {
                Parameters.Sample.DurationMinutes = Parameters.ChannelConfiguration.DefaultSampleDurationMins;
            }
        }

        //---------------------------------------------------------------------------
        protected override void Tick()
        {
            if (Parameters.ChannelConfiguration.IsEightPosition())
            {
                ChannelPressure.SetCurrentPosition(Parameters.Sample.Position);
            }

            // Runs before the start time is copied into the system log, so that
            // LastSampleStartTime gets any time scheduled here.
            AutoScheduleSampleIfNecessary();

            SampleDataLogHelper.LoadInitialSamplingParameters(Parameters.ChannelConfiguration, Parameters.SampleTargetEndPsia, Parameters.TargetFlowRate);

            // A restarted sample keeps the state it was saved in rather than being reset to
            // sampling.
            if (!Parameters.IsSampleRestart)
            {
                Parameters.Sample.SetSamplingState();
            }

            SetStatus(string.Format("Starting Channel {0}", ChannelName));

            IsSamplingLEDOn = true;
            IsChannelActive = true;

            if (Parameters.Sample.StartTime.HasValue)
            {
                Parameters.SystemLogItem.LastSampleStartTime = Parameters.Sample.StartTime.Value;
            }

            Parameters.SystemLogItem.WasSampling = true;
            // Captured here, before the relay step records the pressure after the valve move, so
            // the two diagnostics can be compared.
            Parameters.SamplingDiagnosticData.StartPressureBeforeRotaryValveMove = SamplePressure;

            StopTimer();
        }

        #endregion
    }
}

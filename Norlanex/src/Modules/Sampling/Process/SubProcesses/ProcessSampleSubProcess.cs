/*
 * Finishes a sample whatever its outcome. It records the pressure before the rotary valve moves
 * off, moves the valve, records the pressure again, and closes the CS1200 unless an eight-position
 * channel's next sample is adjacent. It then flushes unless the run was stopped and marks the
 * sample finished. Cleanup runs even after an exception and chooses the sample's final state from
 * the flags in order: cancelled, motor stall, completed, otherwise aborted. Finally it cleans up
 * the data log helper and publishes a relay flag change of false for this channel.
 */
using Belrador.Logging;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Core;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps;
using Norlanex.Modules.Sampling.Process.SubProcesses;
using System;

namespace Norlanex.Modules.Sampling.Process.SubProcesses
{
    internal sealed class ProcessSampleSubProcess : Norlanex.Infrastructure.Process.E1900ProcessBase<SamplingParameters>
    {
        internal ProcessSampleSubProcess(CoreChannel core) : base(core, "SamplingProcess")
        {
        }

        protected override bool PerformProcess(object arg)
        {
            if (!(arg is SamplingParameters parameters))
            {
                return true;
            }

            try
            {
                RunStep(new RecordEndPsiaBeforeRotaryValveMove(Core, parameters), true);
                RunSubProcess(new MoveRotaryToOffSubProcess(Core), parameters, true);
                RunStep(new RecordEndPsiaAfterRotaryValveMove(Core, parameters), true);
                if (GetDoesCS1200NeedToClose(parameters))
                {
                    RunSubProcess(new MoveCS1200ToPositiveOffSubProcess(Core), parameters, true);
                }

                if (!parameters.IsStopped)
                {
                    RunStep(new Flush(Core, parameters, false), true);
                }

                RunStep(new SetSampleAsFinished(Core, parameters), true);
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Core.LogDirectory, ex, "");
                parameters.IsCancelled = true;
            }

            CleanUpSample(parameters);

            return parameters.IsCancelled;
        }

        private void CleanUpSample(SamplingParameters parameters)
        {
            // Order matters: a cancelled run that also stalled is reported as cancelled, and a
            // completed run that stalled is reported as a motor stall.
            if (parameters.IsCancelled)
            {
                ProcessCancelledSample(parameters);
            }
            else if (parameters.MotorStallDetector.HasMotorStalled)
            {
                ProcessMotorStalledSample(parameters);
            }
            else if (parameters.IsSampleCompleted)
            {
                ProcessCompletedSample(parameters);
            }
            else
            {
                ProcessAbortedSample(parameters);
            }

            parameters.SampleDataLogHelper.Cleanup();
            EnableRemoteStartSignals();
        }

        /// <summary>
        /// Publishing false for this channel is how remote start signals are turned back on here.
        /// </summary>
        private void EnableRemoteStartSignals()
        {
            RaiseRelayFlagChanged(false);
        }

        /// <summary>
        /// Returns false only for an eight-position channel whose next sample position is adjacent,
        /// so the CS1200 is left where it is; every other case closes it.
        /// </summary>
        private bool GetDoesCS1200NeedToClose(SamplingParameters parameters)
        {
            if (!parameters.ChannelConfiguration.IsEightPosition())
            {
                return true;
            }

            if (parameters.IsNextSamplePositionAdjacent)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies back the status and notes that a failing step saved, so the sample ends showing
        /// that step's error.
        /// </summary>
        private void ProcessAbortedSample(SamplingParameters parameters)
        {
            parameters.Sample.ChannelStatus = parameters.AbortChannelState;
            parameters.Sample.Notes = parameters.AbortNotes;
        }

        private void ProcessCancelledSample(SamplingParameters parameters)
        {
            // A stopped run is treated as a manual abort; any other cancel falls back to the saved
            // abort state.
            if (parameters.IsStopped)
            {
                ProcessManuallyAbortedSample(parameters);
            }
            else
            {
                ProcessAbortedSample(parameters);
            }
        }

        private void ProcessMotorStalledSample(SamplingParameters parameters)
        {
            parameters.Sample.SetMotorStallState();
        }

        private void ProcessCompletedSample(SamplingParameters parameters)
        {
            if (parameters.IsSampleUnderTarget)
            {
                parameters.Sample.SetUnderFillState();
            }
            else
            {
                parameters.Sample.SetCompletedState();
            }
        }

        private void ProcessManuallyAbortedSample(SamplingParameters parameters)
        {
            // Passes IsSampling so the manual abort state is set with whether sampling was under
            // way.
            parameters.Sample.SetManualAbortState(parameters.IsSampling);
        }

        private void RaiseRelayFlagChanged(bool value)
        {
            // With no event aggregator set, nothing is published.
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<RelayFlagChangedEvent>().Publish(new RelayFlagChangedEventArgs(value, ChannelName));
            }
        }
    }
}

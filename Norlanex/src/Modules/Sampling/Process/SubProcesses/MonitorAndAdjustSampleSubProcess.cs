/*
 * Runs the sampling loop. It stamps the last adjustment time, puts the sample in its sampling
 * state, then repeats monitor, determine and adjust until the run is cancelled or the sample is
 * complete. Each pass opens a new adjustment record and runs MonitorSample. When an adjustment is
 * needed and grab sample mode is off, it calculates the CS1200 move and then applies it. After
 * each pass the record gets an end time, is added to the diagnostic data and is checked for motor
 * stall. If sampling logging is on, the record is also written to the sample's diagnostic log. A
 * stall ends the loop only when the detector is set to abort on stall. Any exception is logged and
 * cancels the run.
 */
using Belrador.Logging;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.Sampling.Models.Diagnostics;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps;
using System;

namespace Norlanex.Modules.Sampling.Process.SubProcesses
{
    internal sealed class MonitorAndAdjustSampleSubProcess : Norlanex.Infrastructure.Process.E1900ProcessBase<SamplingParameters>
    {
        /// <summary>
        /// Counts the records made by this instance, so ids start at 1 for each new sub-process:
        /// the first pass gets 1, the second 2.
        /// </summary>
        private int _SamplingAdjustmentCount;

        internal MonitorAndAdjustSampleSubProcess(CoreChannel core) : base(core, "SamplingProcess")
        {
        }

        protected override bool PerformProcess(object arg)
        {
            if (!(arg is SamplingParameters parameters))
            {
                return true;
            }

            parameters.LastTimeAdjusted = DateTimeOffset.UtcNow;
            try
            {
                parameters.Sample.SetSamplingState();

                while (!parameters.IsCancelled && !parameters.IsSampleCompleted)
                {
                    // Replaced on every pass, so DetermineSampleAdjustment always finds a record
                    // to fill and never creates its own here.
                    parameters.CurrentSamplingAdjustmentData = BuildNewSamplingAdjustmentData(parameters);

                    using (var monitorSample = new MonitorSample(Core, parameters))
                    {
                        SetStatus($"Channel {ChannelName} Sampling");
                        RunStep(monitorSample);
                        if (parameters.IsAdjustmentNeeded && !parameters.ChannelConfiguration.IsGrabSampleModeEnabled)
                        {
                            RunStep(new DetermineSampleAdjustment(Core, parameters));
                        }

                        // The adjust step is built after the determination, from the steps and
                        // direction it found.
                        if (parameters.IsAdjustmentNeeded && !parameters.ChannelConfiguration.IsGrabSampleModeEnabled)
                        {
                            RunStep(new AdjustCS1200(Core, parameters, false));
                        }
                    }

                    parameters.CurrentSamplingAdjustmentData.EndTime = DateTime.Now;
                    parameters.SamplingDiagnosticData.SamplingAdjustments.Add(parameters.CurrentSamplingAdjustmentData);
                    parameters.MotorStallDetector.CheckForMotorStall(parameters.CurrentSamplingAdjustmentData);
                    if (parameters.Configuration.EnableSamplingLog)
                    {
                        DiagnosticLogHelper.CreateLog(parameters.SamplingDiagnosticData, parameters.Sample.DiagnosticLogFilePath);
                    }

                    if (parameters.MotorStallDetector.AbortSampleOnMotorStall)
                    {
                        if (parameters.MotorStallDetector.HasMotorStalled)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Core.LogDirectory, ex, "");
                parameters.IsCancelled = true;
            }

            // A stall break or a completed sample returns false here unless something else set the
            // cancel flag.
            return parameters.IsCancelled;
        }

        private SamplingAdjustmentData BuildNewSamplingAdjustmentData(SamplingParameters parameters)
        {
            var data = new SamplingAdjustmentData();
            data.Id = ++_SamplingAdjustmentCount;
            data.CanLogFlowRate = parameters.CanLogFlowRates;
            data.CurrentFlowRate = parameters.LastRawRecordedFlowRate;
            data.StartTime = DateTime.Now;

            return data;
        }
    }
}

/*
 * Runs the flow rate benchmark loop for a CS1200 calibration, sharing one
 * CS1200CalibrationParameters object with every step and sub process it starts. PerformProcess
 * picks a first position with MoveToNextFlowRateBenchMark, then repeats the same sequence: move
 * the CS1200 there, take a reading to set the target flow, change the ballast and total volume if
 * that target needs it, size the sample interval, record the flow rate, and pick the next
 * position. The loop ends when IsAdjustmentNeeded is cleared or the run is cancelled. The
 * StepStatusController highlight advances in step with this sequence, and the final flags decide
 * which status and error text are shown.
 */
using Belrador.Common.Modules.Process;
using Belrador.Logging;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Infrastructure.Utils.PositionAdjustment;
using Norlanex.Models.Core;
using Norlanex.Modules.CS1200Calibration.Process.Parameters;
using Norlanex.Modules.CS1200Calibration.Process.Steps;
using BelradorFP.Enums;
using BelradorFP.Events.FlowRate;
using BelradorFP.Extensions;
using BelradorFP.Utils;

namespace Norlanex.Modules.CS1200Calibration.Process.SubProcesses
{
    internal sealed class PerformSetFlowRateBenchMarksSubProcess : E1900ProcessBase<CS1200CalibrationParameters>
    {
        private const double SAMPLE_PRECISION = 0.05;//used to allow a 5% change
        /// <summary>
        /// Holds the ballast chosen before the current one; GetRequiresBallastChange uses it to
        /// stop the ballast flipping back and forth.
        /// </summary>
        private BallastTypes _PreviousRequiredBallast;

        internal PerformSetFlowRateBenchMarksSubProcess(CoreChannel core, IProcessStatusPublisher processStatusPublisher) : base(core, "CS1200CalibrationProcess", processStatusPublisher)
        {

        }

        private void RaiseProgressChanged(int value)
        {
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<ProgressChangedEvent>().Publish(new ProgressChangedEventArgs(value, ChannelId));
            }
        }

        private double GetCS1200CalibrationVolumeML(Configuration.Models.Channel.IChannelConfiguration channelConfig, BallastTypes ballast)
        {
            // Total volume combines the restrictor assembly volume with the ballast volume, and it
            // feeds the sample interval calculation.
            double totalIdealSystemRestrictorVolumeMl = channelConfig.AssemblyVolumeML(Core.Configuration.RestrictorAssembly);
            double totalBallastVolumeMl = ballast.GetVolumeML();
            return FlowProfessorMethods.GetTotalInstrumentVolume(totalIdealSystemRestrictorVolumeMl, totalBallastVolumeMl);
        }

        private bool GetRequiresBallastChange(CS1200CalibrationParameters parameters)
        {
            if (parameters.IsInitialBallastCheck)
            {
                SetFlowRateBenchMarkStepTitleAndDescriptions(parameters);
            }
            // The ballast follows from TargetFlowRate, so this must run after the target has been
            // set.
            var requiredBallast = RequiredBallastHelper.GetRequiredBallast(parameters.TargetFlowRate);

            // On the initial check the ballast is always applied, even if unchanged, so that
            // TotalVolumeML is set and listeners are told.
            if (!parameters.IsInitialBallastCheck)
            {
                if (requiredBallast == parameters.RequiredBallast)
                {
                    //this is not the first time checking
                    return false;
                }

                // Example: ballast A was replaced by B, and the new target calls for A again.
                // _PreviousRequiredBallast is A, so no change is made and B stays.
                if (_PreviousRequiredBallast == requiredBallast)
                {
                    //avoid infinite loop, only change TWICE per run
                    return false;
                }
            }
            _PreviousRequiredBallast = parameters.RequiredBallast;
            parameters.RequiredBallast = requiredBallast;
            parameters.TotalVolumeML = GetCS1200CalibrationVolumeML(parameters.ChannelConfiguration, parameters.RequiredBallast);
            RaiseRequiredBallastChanged(requiredBallast);
            return true;
        }

        private void CheckBallastRequirementsAndUpdateTotalVolume(CS1200CalibrationParameters parameters)
        {
            if (parameters.IsCancelled)
            {
                return;
            }
            if (!parameters.IsAdjustmentNeeded)
            {
                return;
            }

            if (!GetRequiresBallastChange(parameters))
            {
                return;
            }

            // A ballast change requires the operator to reattach the tubing. That sub process
            // resets the step controller, so the titles are restored right after.
            this.RunSubProcess(new WaitToAttachAndMoveToPositionSubProcess(Core), parameters);
            SetFlowRateBenchMarkStepTitleAndDescriptions(parameters);
            if (parameters.IsInitialBallastCheck)
            {
                //make sure first step highlight is correct
                parameters.StepStatusController.SetNextStepAsActive();
                parameters.IsInitialBallastCheck = false;
                return;
            }
            //RUN THRU ALL OTHER STEPS UP BEFORE FIND NEXT BENCHMARK
            parameters.StepStatusController.SetNextStepAsActive();
            // Three advances walk the highlight from the start of the list back to the step the
            // loop was on before the reset.
            parameters.StepStatusController.SetNextStepAsActive();
            parameters.StepStatusController.SetNextStepAsActive();
        }

        private void SetFlowRateBenchMarkStepTitleAndDescriptions(CS1200CalibrationParameters parameters)
        {
            parameters.StepStatusController.ResetAllStepLineStates();
            parameters.StepStatusController.SetTitleAndStepDescriptions("Flow Rate Benchmarks",
                                                                       "Set Next Benchmark",
                                                                       "Move CS1200 To Benchmark",
                                                                       "Measure Flow Rate",
                                                                       "Completed");
        }

        private void SetNewInitialTargetFlowRateIfNeeded(CS1200CalibrationParameters parameters)
        {

            if (parameters.IsCancelled)
            {
                return;
            }
            if (!parameters.IsAdjustmentNeeded)
            {
                //NO ADJUSTMENT NEEDED
                return;
            }

            if (parameters.LastBenchmarkMeasured != null)
            {
                // When stored benchmarks seeded the run, the first target flow is the one at the
                // lowest stored position. This lets the first ballast choice fit the point where
                // measuring resumes.
                parameters.TargetFlowRate = parameters.LastBenchmarkMeasured.FlowRate;
            }

        }

        private void RaiseRequiredBallastChanged(BallastTypes ballast)
        {
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<RequiredBallastChangedEvent>().Publish(new RequiredBallastChangedEventArgs(ballast, ChannelId));
            }
        }

        protected override bool PerformProcess(object arg)
        {
            var parameters = arg as CS1200CalibrationParameters;

            if (parameters == null)
            {
                // A missing parameters object ends with true, the same result a cancelled run
                // gives.
                return true;
            }

            // Seeded with the current ballast, so the limit on ballast changes counts from this
            // run's starting point.
            _PreviousRequiredBallast = parameters.RequiredBallast;
            RaiseProgressChanged(0);
            // Before any reading exists, the restrictor's high max flow is shown as the target.
            RaiseTargetFlowRateChanged(FlowRateFormatter.Format(parameters.Restrictor.GetHiMaxFlow()));
            parameters.IsInitialBallastCheck = true;
            SetStatus($"Set Flow Rate Benchmarks Channel {ChannelName}");
            // An Attempts value of 1 tells MoveToNextFlowRateBenchMark to seed from stored
            // benchmarks rather than record a new one.
            parameters.Attempts = 1;
            parameters.IsAdjustmentNeeded = true;
            this.RunStep(new MoveToNextFlowRateBenchMark(Core, parameters));
            SetNewInitialTargetFlowRateIfNeeded(parameters);
            CheckBallastRequirementsAndUpdateTotalVolume(parameters);
            while (parameters.IsAdjustmentNeeded && !parameters.IsCancelled)
            {
                //PLACE ON NEXT STEP
                parameters.StepStatusController.SetNextStepAsActive();
                //Move CS1200 To Benchmark
                this.RunStep(new AdjustCS1200(Core, parameters, true));
                parameters.StepStatusController.SetNextStepAsActive();
                //Measure Flow Rate
                GetTargetFlowRateForThisPosition(parameters);
                CheckBallastRequirementsAndUpdateTotalVolume(parameters);
                UpdateSampleIntervalSecs(parameters);
                this.RunSubProcess(new RecordFlowRateSubProcess(Core), parameters);
                parameters.StepStatusController.ResetAllStepLineStates();
                // Raising Attempts makes the next MoveToNextFlowRateBenchMark save this reading as
                // a benchmark.
                parameters.Attempts++;
                //PLACE ON NEXT STEP
                parameters.StepStatusController.SetNextStepAsActive();
                //Set Next Benchmark
                this.RunStep(new MoveToNextFlowRateBenchMark(Core, parameters));
            }

            parameters.StepStatusController.SetNextStepAsActive();
            //COMPLETED STEP
            parameters.StepStatusController.SetNextStepAsActive();
            //COMPLETED STEP
            parameters.StepStatusController.SetNextStepAsActive();
            //CLOSE THE APERTURE BULB
            this.RunSubProcess(new MoveToClosedPositionSubProcess(Core), parameters);

            // Checked in priority order: an all-set abort wins over an error, an error over a user
            // stop, and a stop over a cancel.
            if (parameters.AreAllBenchmarksSetAbort)
            {
                SetStatus($"Benchmarks stopped, all benchmarks have been set");
                SetError($"Clear current benchmarks, zero step position and run again.");
            }
            else if (parameters.Errored)
            {
                SetStatus($"Benchmarks stopped");
                SetError(parameters.ErrorMessage);
                parameters.StepStatusController.ResetAllSteps();
            }
            else if (parameters.IsStopped)
            {
                SetStatus($"Benchmarks stopped by user");
                SetError($"Press START to resume benchmarks");
                parameters.StepStatusController.ResetAllSteps();
            }
            else if (parameters.IsCancelled)
            {
                SetStatus($"Benchmarks aborted");
                parameters.StepStatusController.ResetAllSteps();
            }
            return parameters.IsCancelled;
        }

        private void RaiseTargetFlowRateChanged(double value)
        {
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<TargetFlowRateChangedEvent>().Publish(new TargetFlowRateChangedEventArgs(value, ChannelId));
            }
        }

        private void GetTargetFlowRateForThisPosition(CS1200CalibrationParameters parameters)
        {
            this.RunSubProcess(new RecordFlowRateSubProcess(Core), parameters);
            parameters.TargetFlowRate = parameters.LastRecordedFlowRate;
            // Readings below half the minimum operating flow are raised to that floor. Example: a
            // minimum operating flow of 2.0 gives a floor of 1.0, so a reading of 0.4 becomes 1.0.
            var min = parameters.Restrictor.GetMinimumOperatingFlow() * 0.5;
            if (parameters.TargetFlowRate < min)
            {
                parameters.TargetFlowRate = min;
            }
            RaiseTargetFlowRateChanged(parameters.TargetFlowRate);
        }

        private void UpdateSampleIntervalSecs(CS1200CalibrationParameters parameters)
        {
            // Recomputed on every loop, because both total volume and target flow can change with
            // the position and the ballast.
            parameters.SampleIntervalSecs = SampleIntervalCalculator.GetSampleIntervalSeconds(parameters.TotalVolumeML, parameters.TargetFlowRate, SAMPLE_PRECISION);
        }
    }
}

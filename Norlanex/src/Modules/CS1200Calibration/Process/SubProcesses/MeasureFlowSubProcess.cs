/*
 * Measures flow on one channel by running two sub-processes in order on the caller's parameters.
 * WaitToAttachAndMoveToPositionSubProcess runs first; then the step-status panel is reset and
 * retitled, and RecordFlowRateSubProcess runs. It returns parameters.IsCancelled as left after
 * both, and true when the argument is not a CS1200CalibrationParameters.
 */
namespace Norlanex.Modules.CS1200Calibration.Process.SubProcesses
{
    using Belrador.Common.Modules.Process;

    using Belrador.Logging;
    using Norlanex.Infrastructure.Enums;
    using Norlanex.Infrastructure.Process;
    using Norlanex.Modules.CS1200Calibration.Process.Parameters;
    using Norlanex.Modules.CS1200Calibration.Process.Steps;
    using Norlanex.Models.Core;

using BelradorFP.Enums;

    internal sealed class MeasureFlowSubProcess : E1900ProcessBase<CS1200CalibrationParameters>
    {
        /// <summary>
        /// Takes the caller's status publisher, so status text set here goes out through it.
        /// </summary>
        internal MeasureFlowSubProcess(CoreChannel core, IProcessStatusPublisher processStatusPublisher) :
            base(core, E1900Processes.CS1200CalibrationProcess.ToString(), processStatusPublisher)
        {
        }

        protected override bool PerformProcess(object arg)
        {
            if (!(arg is CS1200CalibrationParameters parameters))
            {
                return true;
            }

            parameters.StepStatusController.ResetAll();
            this.SetStatus($"Measure Flow Channel {this.ChannelName}");

            this.RunSubProcess(new WaitToAttachAndMoveToPositionSubProcess(this.Core), parameters);
            

            parameters.StepStatusController.ResetAllStepLineStates();
            parameters.StepStatusController.SetTitleAndStepDescriptions(
                "Measure Flow Rate", "Measuring Flow Rate", "", "", "");
            // Line states are reset a second time after the titles are set, and then the next step
            // is marked active before recording starts.
            parameters.StepStatusController.ResetAllStepLineStates();
            parameters.StepStatusController.SetNextStepAsActive();
            this.RunSubProcess(new RecordFlowRateSubProcess(this.Core), parameters);

            return parameters.IsCancelled;
        }
    }
}

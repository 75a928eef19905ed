/*
 * Supplies the step-status panel for one device. It holds four step lines, error and status views
 * bound to the calibration process name, and pressure, target flow and flow rate views. The title
 * comes from StepTitleChangedEvent, taken on a background thread and applied only when tagged with
 * this device's id. A parameterless constructor gives a placeholder for the designer.
 */
namespace Norlanex.Modules.CS1200Calibration.ViewModels
{
    using Belrador.Common.Modules.ApplicationStatus.ViewModels;
    using Belrador.MVVM.ViewModels.Base;

    using BelradorFP.Events.StepStatus;
    using BelradorFP.Modules.FlowRate.ViewModels;
    using BelradorFP.Modules.StepStatus.Models;
    using BelradorFP.Modules.StepStatus.ViewModels;

    using global::Prism.Events;
    using global::Prism.Mvvm;
    using BelradorFP.Enums;
    using Norlanex.Infrastructure.ViewModels;

    public sealed class StepStatusAndPressureViewModel : SubViewModelBase<StepTitleChangedEvent, StepTitleChangedEventArgs>, IStepStatusController
    {
        private readonly byte _DeviceId;

        private string _Title;

        /// <summary>
        /// Design-time only: there is no event aggregator, the lines are built without a device id,
        /// and the error, status, pressure and flow views stay null.
        /// </summary>
        public StepStatusAndPressureViewModel() : base(null, true)
        {
            this.Title = "This is Design Time";
            this.StepStatusLine1 = new StepStatusLineViewModel();
            this.StepStatusLine2 = new StepStatusLineViewModel();
            this.StepStatusLine3 = new StepStatusLineViewModel();
            this.StepStatusLine4 = new StepStatusLineViewModel();
        }

        public StepStatusAndPressureViewModel(IEventAggregator eventAggregator, byte deviceId, string groupName) : base(eventAggregator, false)
        {
            this._DeviceId = deviceId;
            // Each line gets the device id and its own number, 1 to 4.
            this.StepStatusLine1 = new StepStatusLineViewModel(eventAggregator, deviceId, 1);
            this.StepStatusLine2 = new StepStatusLineViewModel(eventAggregator, deviceId, 2);
            this.StepStatusLine3 = new StepStatusLineViewModel(eventAggregator, deviceId, 3);
            this.StepStatusLine4 = new StepStatusLineViewModel(eventAggregator, deviceId, 4);

            // The process name matches E1900Processes.CS1200CalibrationProcess.ToString(), the
            // name the calibration processes give their base.
            this.ErrorViewModel = new ErrorViewModel(eventAggregator, "CS1200CalibrationProcess", true, groupName, true);
            this.StatusViewModel = new StatusViewModel(eventAggregator, "CS1200CalibrationProcess", true, groupName, true);
            this.ChannelPressureViewModel = new ChannelPressureViewModel(eventAggregator, deviceId);
            this.TargetFlowRateViewModel = new TargetFlowRateViewModel(eventAggregator, deviceId);
            this.FlowRateViewModel = new FlowRateViewModel(eventAggregator, deviceId);

            // Subscribes only after every child view model exists, with title events delivered on
            // a background thread.
            this.SubscribeToEventAggregator(ThreadOption.BackgroundThread);
        }

        public ErrorViewModel ErrorViewModel { get; private set; }

        public StatusViewModel StatusViewModel { get; private set; }

        public ChannelPressureViewModel ChannelPressureViewModel { get; private set; }

        public TargetFlowRateViewModel TargetFlowRateViewModel { get; private set; }

        public FlowRateViewModel FlowRateViewModel { get; private set; }

        // IStepStatusController Members
        public IStepStatusLine StepStatusLine1 { get; private set; }

        public IStepStatusLine StepStatusLine2 { get; private set; }

        public IStepStatusLine StepStatusLine3 { get; private set; }

        public IStepStatusLine StepStatusLine4 { get; private set; }

        /// <summary>
        /// Set only from matching title events or the designer placeholder; SetProperty raises the
        /// change notice.
        /// </summary>
        public string Title
        {
            get
            {
                return this._Title;
            }

            private set
            {
                this.SetProperty(ref this._Title, value);
            }
        }

        /// <summary>
        /// Titles for other devices are ignored.
        /// </summary>
        protected override void OnChangeCallBack(StepTitleChangedEventArgs e)
        {
            if (e.Filter != this._DeviceId)
            {
                return;
            }

            this.Title = e.Value;
        }
    }
}

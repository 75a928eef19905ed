using Belrador.MVVM.Models.Base;
using BelradorFP.Events.StepStatus;
using BelradorFP.Modules.StepStatus.Models;
using Prism.Events;

namespace BelradorFP.Modules.StepStatus.ViewModels
{
    /// <summary>
    /// One step status line of one channel, fed by StepStatusChangedEvent. A message for the whole
    /// panel (line 0) shows on line 1 and blanks the others.
    /// </summary>
    public sealed class StepStatusLineViewModel : SubBindableBase<StepStatusChangedEvent, StepStatusChangedEventArgs>, IStepStatusLine
    {
        private readonly byte _DeviceId;
        private readonly int _LineNumber;

        private string _Description = string.Empty;
        private bool _IsActive;

        /// <summary>
        /// Design-time line, connected to no device.
        /// </summary>
        public StepStatusLineViewModel() : base(null, false)
        {
            Description = "Step Description";
        }

        public StepStatusLineViewModel(IEventAggregator eventAggregator, byte deviceId, int lineNumber)
            : base(eventAggregator, false)
        {
            _DeviceId = deviceId;
            _LineNumber = lineNumber;
            // On the publisher's thread, so a line takes its updates in the order they are sent.
            SubscribeToEventAggregator(ThreadOption.PublisherThread);
        }

        public string Description
        {
            get { return _Description; }
            private set { SetProperty(ref _Description, value); }
        }

        public bool IsActive
        {
            get { return _IsActive; }
            private set { SetProperty(ref _IsActive, value); }
        }

        protected override void OnChangeCallBack(StepStatusChangedEventArgs e)
        {
            if (e.Filter != _DeviceId)
            {
                return;
            }

            if (e.LineNumber == 0)
            {
                Description = _LineNumber == 1 ? e.Value : string.Empty;
                IsActive = false;
            }
            else if (e.LineNumber == _LineNumber)
            {
                Description = e.Value;
                IsActive = e.IsActive;
            }
        }
    }
}

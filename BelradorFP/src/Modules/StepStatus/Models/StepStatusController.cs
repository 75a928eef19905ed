using System;
using BelradorFP.Events.StepStatus;
using Prism.Events;

namespace BelradorFP.Modules.StepStatus.Models
{
    /// <summary>
    /// Drives the step status panel of one channel through the event aggregator: the title
    /// (StepTitleChangedEvent) and the four step lines with the active one (StepStatusChangedEvent,
    /// one event per line on every change).
    /// </summary>
    public sealed class StepStatusController
    {
        private const int NUMBER_OF_LINES = 4;

        private readonly IEventAggregator _EventAggregator;
        private readonly byte _ChannelId;
        private readonly string[] _Descriptions = new string[NUMBER_OF_LINES];
        private readonly object _SyncRoot = new object();

        /// <summary>
        /// 1 to 4; 0 while no line is active.
        /// </summary>
        private int _ActiveLine;

        public StepStatusController(IEventAggregator eventAggregator, byte channelId)
        {
            _EventAggregator = eventAggregator;
            _ChannelId = channelId;
            ClearDescriptions();
        }

        /// <summary>
        /// Clears the title, the descriptions and the active line.
        /// </summary>
        public void ResetAll()
        {
            lock (_SyncRoot)
            {
                PublishTitle(string.Empty);
                ClearDescriptions();
                _ActiveLine = 0;
                PublishLines();
            }
        }

        /// <summary>
        /// Clears the descriptions and the active line; the title stays.
        /// </summary>
        public void ResetAllSteps()
        {
            lock (_SyncRoot)
            {
                ClearDescriptions();
                _ActiveLine = 0;
                PublishLines();
            }
        }

        /// <summary>
        /// No line is active; the descriptions stay.
        /// </summary>
        public void ResetAllStepLineStates()
        {
            lock (_SyncRoot)
            {
                _ActiveLine = 0;
                PublishLines();
            }
        }

        /// <summary>
        /// Moves the highlight to the next line; it stays on the last line.
        /// </summary>
        public void SetNextStepAsActive()
        {
            lock (_SyncRoot)
            {
                _ActiveLine = Math.Min(_ActiveLine + 1, NUMBER_OF_LINES);
                PublishLines();
            }
        }

        public void SetTitleAndStepDescriptions(string title, string step1, string step2, string step3, string step4)
        {
            lock (_SyncRoot)
            {
                PublishTitle(title);
                _Descriptions[0] = step1 ?? string.Empty;
                _Descriptions[1] = step2 ?? string.Empty;
                _Descriptions[2] = step3 ?? string.Empty;
                _Descriptions[3] = step4 ?? string.Empty;
                PublishLines();
            }
        }

        private void ClearDescriptions()
        {
            for (int i = 0; i < NUMBER_OF_LINES; i++)
            {
                _Descriptions[i] = string.Empty;
            }
        }

        private void PublishLines()
        {
            for (int line = 1; line <= NUMBER_OF_LINES; line++)
            {
                _EventAggregator?.GetEvent<StepStatusChangedEvent>().Publish(new StepStatusChangedEventArgs(_Descriptions[line - 1], _ChannelId, line, line == _ActiveLine));
            }
        }

        private void PublishTitle(string title)
        {
            _EventAggregator?.GetEvent<StepTitleChangedEvent>().Publish(new StepTitleChangedEventArgs(title ?? string.Empty, _ChannelId));
        }
    }
}

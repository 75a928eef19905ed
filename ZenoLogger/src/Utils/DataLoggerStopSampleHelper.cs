/*
 * Tracks whether a remote stop-sample request has arrived for one channel, the filter. A received
 * StopSample whose first parameter normalises to the filter sets IsRemoteStopRequested, and a
 * StopSample finish whose Parameters equal the filter clears it. Rejected requests are reported
 * through this class's own diagnostics publisher.
 */
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;
using ZenoLogger.Diagnostics;
using ZenoLogger.Events;
using ZenoLogger.Models;

namespace ZenoLogger.Utils
{
    /// <summary>
    /// Helper class to wrap the remote command stop sample parsing/result creation logic
    /// </summary>
    public sealed class DataLoggerStopSampleHelper : EventAggregatorBindableBase
    {
        #region Fields

        /// <summary>
        /// The channel token is the first parameter.
        /// </summary>
        private const int CHANNEL_INDEX = 0;
        /// <summary>
        /// Compared against the normalised token, so only "1" or "2" can match.
        /// </summary>
        private string _Filter;

        private RemoteSerialCommandDiagnosticsData _DiagnosticsData = new RemoteSerialCommandDiagnosticsData();
        private RemoteSerialCommandDiagnosticsPublisher _DiagnosticsPublisher;

        #endregion Fields

        #region Constructors

        public DataLoggerStopSampleHelper(IEventAggregator eventAggregator, string filter)
            : base(eventAggregator)
        {
            _Filter = filter;
            _DiagnosticsPublisher = new RemoteSerialCommandDiagnosticsPublisher(EventAggregator);
            _DiagnosticsPublisher.StartPublishing(_DiagnosticsData);
            SubscribeToDataLoggerCommandReceived();
            SubscribeToDataLoggerCommandFinished();
        }

        #endregion Constructors

        #region Properties

        public bool IsRemoteStopRequested { get; private set; }

        #endregion Properties

        #region Methods

        private string GetChannel(string commandParameters)
        {
            return commandParameters.Substring(0, 1);
        }

        /// <summary>
        /// Clears the flag once a StopSample finish names this channel; finishes for the other
        /// channel or for other commands leave it unchanged.
        /// </summary>
        private void OnDataLoggerCommandFinishedCallBack(DataLoggerCommandFinishedEventArgs e)
        {
            if (e.Value != Enums.ZenoLoggerCommand.StopSample)
                return;
            if (string.IsNullOrWhiteSpace(e.Parameters))
                return;
            if (string.IsNullOrWhiteSpace(e.Parameters) || e.Parameters != _Filter)
                return;

            IsRemoteStopRequested = false;
        }

        /// <summary>
        /// Missing parameters and bad channels are reported in diagnostics by every instance. A
        /// valid request sets the flag only where the filter matches.
        /// </summary>
        private void OnDataLoggerCommandReceivedCallBack(DataLoggerCommandReceivedEventArgs e)
        {
            if (e.Value != Enums.ZenoLoggerCommand.StopSample)
                return;
            if (e.Parameters == null)
            {
                _DiagnosticsData.StatusMessage = string.Format("Request to stop sample received at {0}", DateTime.Now.ToString());
                _DiagnosticsData.ErrorMessage = "No command parameters provided, ignoring command";
                return;
            }
            // "02" becomes "2"; "0", "3" or "x" become empty and fail the next check.
            var channel = DataLoggerCommandParser.GetChannelParameter(e.Parameters, CHANNEL_INDEX);
            if (channel != "1" && channel != "2")
            {
                _DiagnosticsData.StatusMessage = string.Format("Request to stop sample received at {0}", DateTime.Now.ToString());
                // Reports the raw first token, not the normalised one, so the message shows what
                // was sent.
                _DiagnosticsData.ErrorMessage = string.Format("Invalid channel parameter value of {0}.  Channel value must be 1 or 2.", e.Parameters[0]);
                return;
            }
            // A valid request for another channel returns without touching diagnostics.
            if (channel != _Filter)
                return;
            _DiagnosticsData.StatusMessage = string.Format("Request to stop sample on channel {0} received at {1}", channel, DateTime.Now.ToString());
            _DiagnosticsData.ErrorMessage = string.Empty;
            // Stays true until a matching finish event arrives; repeated requests keep it true.
            IsRemoteStopRequested = true;
        }

        private void SubscribeToDataLoggerCommandFinished()
        {
            if (EventAggregator == null)
                return;
            EventAggregator.GetEvent<DataLoggerCommandFinishedEvent>().Subscribe(OnDataLoggerCommandFinishedCallBack);
        }

        private void SubscribeToDataLoggerCommandReceived()
        {
            if (EventAggregator == null)
                return;
            EventAggregator.GetEvent<DataLoggerCommandReceivedEvent>().Subscribe(OnDataLoggerCommandReceivedCallBack);
        }

        #endregion Methods
    }
}

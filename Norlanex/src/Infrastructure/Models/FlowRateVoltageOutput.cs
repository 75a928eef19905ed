/*
 * Turns flow-rate values into 8-bit analog output setpoints for channels one and two. Flow-rate
 * change events arrive through OnChangeCallBack, while SetManualFlowRateVoltage takes values
 * directly. Both go through SetFlowRateOutputVoltage, which scales the flow within the channel's
 * configured FlowRangeMin to FlowRangeMax onto 0 to 255. It writes the result to the channel's
 * flow output and appends a line to a log file on a background task. Diagnostic mode blocks only
 * the event-driven path, and both outputs are set to zero at construction.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;
using Prism.Events;
using Belrador.MVVM.ViewModels.Base;
using Belrador.Logging;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.ViewModels;
using Norlanex.Models.Instruments;
using Norlanex.Infrastructure.Directories;

namespace Norlanex.Infrastructure.Models
{
    /// <summary>
    /// convert flow to an output setpoint within the configured flow range
    /// </summary>
    internal sealed class FlowRateVoltageOutput : SubViewModelBase<FlowRateVoltageChangedEvent, FlowRateVoltageChangedEventArgs>
    {
        #region Constructors

        internal FlowRateVoltageOutput(IEventAggregator eventAggregator, Instrument1900 instrument) : base(eventAggregator, true)
        {
            _AnalogOuts = instrument.AnalogOuts;
            AnalogOuts  = new AnalogOutsViewModel(eventAggregator);
            _Configuration = new ConfigurationSub(eventAggregator);

            ResetVoltageOutput(Channel.One);
            ResetVoltageOutput(Channel.Two);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gives the flow's position as a fraction of the configured range, held at 0 and 1 at the
        /// ends. Example: for a range of 0 to 10, a flow of 2.5 gives 2.5 / 10 = 0.25. A flow at or
        /// below 0 gives 0, and one at or above 10 gives 1.
        /// </summary>
        double GetFlowRateRangePercent(double flowRate, Channel channel)
        {
            double min = _Configuration.GetChannelConfiguration(channel).FlowRangeMin;
            double max = _Configuration.GetChannelConfiguration(channel).FlowRangeMax;

            if (flowRate <= min)
                return 0;

            if (flowRate >= max)
                return 1;

            double totalFlowRange = Math.Abs(min - max);

            if (totalFlowRange == 0)
                return 0;

            var counts = flowRate - min;

            if (counts <= 0)
                return 0;
            else
                return counts / totalFlowRange;
        }

        void SetFlowRateOutputVoltage(double flowRate, Channel channel)
        {
            if (channel == Channel.None) return;

            var range = GetFlowRateRangePercent(flowRate, channel);

            // Example: a fraction of 0.25 gives 63.75, which Convert.ToByte rounds to a setpoint
            // of 64. The clamps below keep the value within byte range before conversion.
            var voltage = range * 255;

            if (voltage > 255)
                voltage = 255;

            if (voltage < 0)
                voltage = 0;

            byte setpoint = Convert.ToByte(voltage);

            // The hardware output is written before logging starts, so a failure in logging cannot
            // hold back the setpoint.
            _AnalogOuts.GetFlowOut(channel).SetValue(setpoint);

            var taskFActory = new TaskFactory();

            // The task is started and not awaited, so each setpoint change appends its log line
            // without blocking the caller.
            Task task = taskFActory.StartNew(() =>
            {
                WriteToVoltageSetpointLog(setpoint, flowRate, channel);
            });
        }

        /// <summary>
        /// Appends one comma-separated line per setpoint: channel display name, local time, flow
        /// formatted with three decimals, and the byte setpoint. Failures go to the debug log and
        /// trace output and are not rethrown.
        /// </summary>
        void WriteToVoltageSetpointLog(byte setpoint, double flowRate, Channel channel)
        {
            try
            {
                using (StreamWriter w = new StreamWriter(_LogPath, true))
                {
                    var datetime = DateTime.Now.ToString();
                    var channelName = channel.GetDisplayName();
                    w.WriteLine($"{channelName},{datetime},{flowRate.ToString("N3")},{setpoint.ToString()}");
                }
            }
            catch (Exception e)
            {
                DebugLog.WriteToLog(Paths.Current.Logs, e, "");

                Trace.WriteLine(e.Message);
                Trace.WriteLine(e.StackTrace);
            }
        }

        #endregion

        #region Methods - Public

        internal void SetManualFlowRateVoltage(double flowRate, Channel channel)
        {
            SetFlowRateOutputVoltage(flowRate, channel);
        }

        /// <summary>
        /// Writes zero straight to the output, with no scaling and no log line.
        /// </summary>
        internal void ResetVoltageOutput(Channel channel)
        {
            _AnalogOuts.GetFlowOut(channel).SetValue(0);
        }

        /// <summary>
        /// While this is set, OnChangeCallBack ignores flow events; SetManualFlowRateVoltage still
        /// writes.
        /// </summary>
        internal void EnableDiagnosticMode()
        {
            _IsDiagnosticMode = true;
        }

        internal void DisableDiagnosticMode()
        {
            _IsDiagnosticMode = false;
        }

        #endregion

        #region Methods - Base Class

        protected override void OnChangeCallBack(FlowRateVoltageChangedEventArgs e)
        {
            if (_IsDiagnosticMode)
                return;

            Channel channel = Channel.None;

            // Filter values 1 and 2 select the channels; any other filter value is ignored.
            if (e.Filter == 1)
                channel = Channel.One;
            else if (e.Filter == 2)
                channel = Channel.Two;
            else
                return;

            SetFlowRateOutputVoltage(e.Value, channel);
        }

        #endregion

        #region Fields

        private readonly AnalogOuts _AnalogOuts;

        /// <summary>
        /// The file name is appended directly to the logs path, with no separator inserted.
        /// </summary>
        private readonly string _LogPath = Paths.Current.Logs + "FlowVoltageLog.txt";

        private readonly ConfigurationSub _Configuration;

        private bool _IsDiagnosticMode = false;

        #endregion

        #region Fields - Properties

        public AnalogOutsViewModel AnalogOuts { get; private set; }

        #endregion
    }
}

/*
 * Runs one channel's sampling. Each run type sent to PerformProcess has its own checks and its own
 * way of choosing a sequence item, and each item goes through DoNextSequenceItem.
 * BuildSamplingParameters turns the chosen item plus a snapshot of the configuration into the
 * SamplingParameters that RunSampleSubProcess consumes. Run state lives in fields that persist
 * across items within one run: restart, cancellation and can-run-error flags, the abort count, the
 * last sample and the last start time. CleanUp clears that state after every non-null run, and
 * StopRunCommand can set cancellation from outside so a looping sequence ends after its current
 * item.
 */
using Belrador.Logging;
using Belrador.MVVM.Commands;
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process;
using Norlanex.Infrastructure.Utils;
using Norlanex.Models.Core;
using Norlanex.Modules.FlowRateBenchmarks.Models;
using Norlanex.Modules.FlowRateBenchmarks.ViewModels;
using Norlanex.Modules.Sequence.Models;
using Norlanex.Modules.Sequence.ViewModels;
using Norlanex.Modules.SystemLog.Models;
using BelradorFP.Utils;
using System;
using System.Diagnostics;
using Norlanex.Modules.DataLog.ViewModels;
using ZenoLogger.Enums;
using ZenoLogger.Events;
using System.Collections.Generic;
using Norlanex.Modules.Sampling.Models.Diagnostics;
using Norlanex.Modules.DataLog.Models;
using Norlanex.Modules.Sampling.Process.SubProcesses;
using Norlanex.Modules.Sampling.Process.Parameters;

namespace Norlanex.Modules.Sampling.Process
{
    internal sealed class SamplingProcess : E1900ProcessBase<SamplingParameters>
    {
        #region FIELDS

        /// <summary>
        /// Precision handed to SampleIntervalCalculator along with total volume and target flow
        /// rate when the sample interval in seconds is derived.
        /// </summary>
        private const double SAMPLE_FLOWRATE_PRECISION = 0.05; // CC/Min
        private Infrastructure.Utils.CanisterStatusHelper _CanisterStatusHelper;
        private readonly DataLogSequenceViewModel _DataLogSequenceViewModel;
        private readonly FlowRateBenchmarksViewModel _FlowRateBenchmarksViewModel;
        private bool _IsCanRunError;
        /// <summary>
        /// Set by the restart run types. DoNextSequenceItem clears it after one item, so only the
        /// first item of a restarted run resumes the running item.
        /// </summary>
        private bool _IsRestart;
        private bool _IsSequenceCancelled;
        private SequenceItem _LastSampleRan;
        private double _RemoteFlushDurationMins;
        /// <summary>
        /// Set only through SetDataLoggerRemoteStartParameters and read when building data-logger
        /// parameters, so it must be set before a DataLoggerStart run.
        /// </summary>
        private double _RemoteSampleDurationMins;
        private readonly SequenceViewModel _SequenceViewModel;
        private readonly SystemLogItem _SystemLogItem;
        /// <summary>
        /// Counts consecutive cancelled items. A successful item resets it, and reaching the
        /// channel's number of enabled positions cancels the sequence.
        /// </summary>
        private int _SampleAbortCount;
        /// <summary>
        /// Gap in minutes between consecutive scheduled start times. It is updated only when the
        /// gap exceeds the new sample's duration and otherwise keeps its earlier value.
        /// </summary>
        private double? _MinutesBetweenScheduledItems;
        private DateTime? _LastStartTime;

        #endregion FIELDS

        #region CONSTRUCTORS

        internal SamplingProcess(CoreChannel core, CoreChannelParameters parameters) : base(core, "SamplingProcess")
        {
            _SequenceViewModel = parameters.ViewModels.SequenceViewModel;
            _FlowRateBenchmarksViewModel = parameters.ViewModels.FlowRateBenchmarksViewModel;
            _DataLogSequenceViewModel = parameters.ViewModels.DataLogSequenceViewModel;
            _SystemLogItem = parameters.SystemLogItem;
            // Initialize reads EventAggregator and ChannelConfiguration from the base, so it runs
            // after the view models are captured.
            Initialize();
        }

        #endregion CONSTRUCTORS

        #region PROPERTIES

        public BelradorCommand StopRunCommand { get; private set; }

        #endregion PROPERTIES

        #region METHODS

        internal void SetDataLoggerRemoteStartParameters(double flushDurationMins, double sampleDurationMins)
        {
            _RemoteFlushDurationMins = flushDurationMins;
            _RemoteSampleDurationMins = sampleDurationMins;
        }

        /// <summary>
        /// Next-item selection for looping sequences and single runs. In continuous sampling, an
        /// item that qualifies is cleared so it can be sampled again.
        /// </summary>
        protected override SamplingParameters BuildParameters()
        {
            SequenceItem sample = GetNextSequenceItem();
            AutoClearSampleIfNeeded(sample, ChannelConfiguration.EnableContinuousSampling);
            return BuildNormalSamplingParameters(sample);
        }

        /// <summary>
        /// Status precedence: cancelled wins; otherwise "completed" is shown only when no can-run
        /// check failed, so a failed check's message stays visible. Queued items and all run flags
        /// are then reset for the next run.
        /// </summary>
        protected override void CleanUp()
        {
            base.CleanUp();

            _SystemLogItem.WasSampling = false;

            if (_IsSequenceCancelled)
            {
                SetStatus($"Channel {ChannelName} Sequence Cancelled");
            }
            else if (!_IsCanRunError)
            {
                SetStatus($"Channel {ChannelName} Sequence Completed");
            }

            _SequenceViewModel.ResetQueuedItems(Channel);
            Reset();
        }

        /// <summary>
        /// A null argument returns false without running CleanUp. Any other argument is recorded as
        /// the last run type, dispatched, and followed by CleanUp even if the dispatch throws.
        /// </summary>
        protected override bool PerformProcess(object arg)
        {
            if (arg == null)
            {
                return false;
            }

            var runType = (SampleRunType)arg;
            SampleRunType lastRunType = _SystemLogItem.LastSampleRunType;
            _SystemLogItem.LastSampleRunType = runType;

            try
            {
            switch (runType)
            {
                case SampleRunType.Sequence:
                    StartSequence();
                    break;

                case SampleRunType.SequenceStartAtSelectedItem:
                    StartSequenceAtStartItem();
                    break;

                case SampleRunType.SelectedSample:
                    StartSelectedSample();
                    break;

                case SampleRunType.RestartSequence:
                    RestartSequence();
                    break;

                case SampleRunType.RestartSingle:
                    RestartSingleSample();
                    break;

                case SampleRunType.ContactClosedStart:
                    StartSingleSample();
                    break;

                case SampleRunType.DataLoggerStart:
                    // Acknowledges the data logger's start command before sampling begins.
                    RaiseDataLoggerCommandFinished(ZenoLoggerCommand.StartSample);
                    StartDataLoggerSample();
                    break;

                case SampleRunType.AutoSample:
                    EventAggregator?.GetEvent<AutoSampleEvent>().Publish(new AutoSampleEventArgs(AutoSampleAction.Running, ChannelName));
                    StartAutoSample();
                    break;

                case SampleRunType.MissedSample:
                    StartMissedSample();
                    break;

                // Unknown run types fall back to a normal sequence run.
                default:
                    StartSequence();
                    break;
            }

            }
            finally
            {
                CleanUp();
            }
            return true;
        }

        /// <summary>
        /// Both pre- and post-flush take the remote flush duration. Passing a sample duration makes
        /// BuildSamplingParameters override the item's duration.
        /// </summary>
        private SamplingParameters BuildDataLoggerSamplingParameters(SequenceItem sample)
        {
            return BuildSamplingParameters(sample, _RemoteFlushDurationMins, _RemoteFlushDurationMins, _RemoteSampleDurationMins);
        }

        private SamplingParameters BuildNormalSamplingParameters(SequenceItem sample)
        {
            var configuration = Core.Configuration.ShallowCloneOfUnderLyingModel();
            var channelConfiguration = configuration.GetChannelConfiguration(Channel);
            return BuildSamplingParameters(sample, channelConfiguration.PreFlushDurationMins, channelConfiguration.PostFlushDurationMins);
        }

        /// <summary>
        /// Returns early when continuous sampling is off. Clear is called with false only on items
        /// that report themselves eligible.
        /// </summary>
        private void AutoClearSampleIfNeeded(SequenceItem sample, bool enableContinuousSampling)
        {
            if (!enableContinuousSampling) return;
            if (sample.IsEligibleForAutoClear(enableContinuousSampling))
            {
                sample.Clear(false);
            }
        }

        /// <summary>
        /// Works on a shallow clone of the configuration, so the parameters hold a snapshot taken
        /// at build time. A null sample throws before the try block, so no abort state is set in
        /// that case. It is also the error path when no auto, missed, selected or start item is
        /// found.
        /// </summary>
        private SamplingParameters BuildSamplingParameters(SequenceItem sample, double preFlushMins, double postFlushMins, double? sampleDurationMins = null)
        {
            var configuration = Core.Configuration.ShallowCloneOfUnderLyingModel();
            var channelConfiguration = configuration.GetChannelConfiguration(Channel);

            //Cache for calculating delay between samples
            _LastSampleRan = sample ?? throw new Exception("No sequence items can be ran");
            // Example: previous start and this start are 120 minutes apart and the duration is 60,
            // so 120 is stored. With a 150-minute duration nothing changes.
            if (_LastStartTime != null)
            {
                if (sample.StartTime != null)
                {
                    TimeSpan timeBetweenStartTimes = sample.StartTime.Value - _LastStartTime.Value;
                    if (timeBetweenStartTimes.TotalMinutes > sample.DurationMinutes)
                        _MinutesBetweenScheduledItems = timeBetweenStartTimes.TotalMinutes;
                }
            }

            try
            {
                // The data-logger path sets the item's duration from the stored remote sample
                // duration and then validates it against the channel default.
                if (sampleDurationMins != null)
                {
                    sample.DurationMinutes = _RemoteSampleDurationMins;
                    sample.ValidateDurationMins(channelConfiguration.DefaultSampleDurationMins);
                }

                DataLogItem dataLogItem = GetDataLogAndUpdateDataLogCollection(sample);

                SamplingParameters parameters = new SamplingParameters(configuration, Channel, ProcessStatusPublisher, sample, new SampleDataLogHelper(dataLogItem, sample, FlowRateFormatter.Format(channelConfiguration.CalibratedFlowRateCCMin, false)), _SystemLogItem, _FlowRateBenchmarksViewModel)
                {
                    IsSampleRestart = _IsRestart,
                    Position = sample.Position,
                    LastStartTime = _LastStartTime,
                    MinutesSinceLastStart = _MinutesBetweenScheduledItems,
                    PreFlushDurationMins = preFlushMins,
                    PostFlushDurationMins = postFlushMins,
                    SamplingDiagnosticData = new SamplingDiagnosticData(Channel, sample.Position, channelConfiguration, _SystemLogItem.LastSampleRunType,
                        new List<FlowRateBenchmarkItem>(_FlowRateBenchmarksViewModel.Collection), configuration.SerialNumber, Core.InstrumentSerialNumber, Core.AtmospherePsia, Core.SoftwareVersion, sample.EndTime),
                    SampleRunType = _SystemLogItem.LastSampleRunType,
                    SampleTargetEndPsia = channelConfiguration.TargetEndPressureAsPsia(Core.AtmospherePsia),
                    TargetFlowRate = channelConfiguration.CalibratedFlowRateCCMin,
                    TotalVolumeML = GetTotalVolumeML(channelConfiguration)
                };

                // Motor stall data is copied into the diagnostics before the first diagnostic log
                // is written.
                parameters.SamplingDiagnosticData.MotorStallData = parameters.MotorStallDetector.GetData();

                parameters.SampleIntervalSecs = SampleIntervalCalculator.GetSampleIntervalSeconds(parameters.TotalVolumeML, parameters.TargetFlowRate, SAMPLE_FLOWRATE_PRECISION);

                // A log path is assigned only once per item, so a rerun of the same item keeps
                // writing to the same file.
                if (string.IsNullOrWhiteSpace(parameters.Sample.DiagnosticLogFilePath))
                    parameters.Sample.DiagnosticLogFilePath = DiagnosticLogHelper.GetNewPath(Channel, parameters.Position);
                if (parameters.Configuration.EnableSamplingLog)
                    DiagnosticLogHelper.CreateLog(parameters.SamplingDiagnosticData, parameters.Sample.DiagnosticLogFilePath);

                return parameters;
            }
            catch (Exception ex)
            {
                // Any failure while building marks the sample aborted and rethrows. Because
                // parameters are built as an argument outside DoNextSequenceItem's try, the
                // exception leaves the Start method and reaches PerformProcess, where only its
                // finally runs.
                sample?.SetAbortedState(false);
                throw ex;
            }
        }

        /// <summary>
        /// On restart, the only check is that an item is still running; communication is not
        /// checked. Every failing check sets a status and _IsCanRunError.
        /// </summary>
        private bool CanRun()
        {
            if (_IsRestart)
            {
                return _SequenceViewModel.GetIsAnyItemRunning(Channel);
            }

            if (!Core.IsCommunicating)
            {
                SetStatus(Belrador.Common.Globalization.Dictionaries.ErrorDictionary.NotCommunicating);
                _IsCanRunError = true;
                return false;
            }

            if (!_SequenceViewModel.GetCanAnyItemRun(Channel, ChannelConfiguration.EnableContinuousSampling))
            {
                SetStatus(Belrador.Common.Globalization.Dictionaries.ErrorDictionary.GetErrorMessage(206));
                _IsCanRunError = true;
                return false;
            }

            return true;
        }

        private bool CanStartItemRun()
        {
            if (!Core.IsCommunicating)
            {
                SetStatus(Belrador.Common.Globalization.Dictionaries.ErrorDictionary.NotCommunicating);
                _IsCanRunError = true;
                return false;
            }

            // Start-item eligibility is checked with continuous sampling passed as false,
            // regardless of configuration.
            if (!_SequenceViewModel.GetCanAnyStartItemRun(Channel, false))
            {
                SetStatus("No samples set as start item can run.  Please select a new sample to start.");
                _IsCanRunError = true;
                return false;
            }

            return true;
        }

        private bool CanSelectedItemRun()
        {
            if (!Core.IsCommunicating)
            {
                SetStatus(Belrador.Common.Globalization.Dictionaries.ErrorDictionary.NotCommunicating);
                _IsCanRunError = true;
                return false;
            }

            if (!_SequenceViewModel.GetAreAnyItemsSelected(Channel))
            {
                SetStatus("No items selected.  Please select a sample to run.");
                _IsCanRunError = true;
                return false;
            }

            if (_SequenceViewModel.GetAreMultipleItemsSelected(Channel))
            {
                SetStatus("Too many items selected.  Only 1 sample can be selected to run.");
                _IsCanRunError = true;
                return false;
            }

            if (!_SequenceViewModel.GetCanAnySelectedItemRun(Channel, ChannelConfiguration.EnableContinuousSampling))
            {
                SetStatus("The selected sample cannot be ran");
                _IsCanRunError = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// A restart always allows one more pass. DoNextSequenceItem clears the flag, so later
        /// passes depend on remaining items and cancellation.
        /// </summary>
        private bool CanSequenceContinue()
        {
            if (_IsRestart)
            {
                return true;
            }

            if (_SequenceViewModel.GetItemsToCompleteCount(Channel, ChannelConfiguration.EnableContinuousSampling) <= 0)
            {
                return false;
            }

            if (_IsSequenceCancelled)
            {
                return false;
            }

            return true;
        }

        private void DoFirstAutoSampleItem()
        {
            DoNextSequenceItem(GetAutoSampleParameters());
        }

        private void DoFirstMissedItem()
        {
            DoNextSequenceItem(GetMissedSampleParameters());
        }

        /// <summary>
        /// Errors thrown while running the sub-process are logged and shown as status, and the
        /// bookkeeping below still runs. Example: with 3 enabled positions, three cancelled items
        /// in a row set _IsSequenceCancelled and end the loop.
        /// </summary>
        private void DoNextSequenceItem(SamplingParameters parameters)
        {
            try
            {
                _SequenceViewModel.UpdateCanRunItemsToQueued(Channel);

                RunSubProcess(new RunSampleSubProcess(Core), parameters, false);

                // The diagnostic log is rewritten after the run so it includes the end time.
                parameters.SamplingDiagnosticData.EndTime = DateTime.Now;
                if (parameters.Configuration.EnableSamplingLog)
                {
                    DiagnosticLogHelper.CreateLog(parameters.SamplingDiagnosticData, parameters.Sample.DiagnosticLogFilePath);
                }
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Core.LogDirectory, ex);
                SetStatus(ex.Message);
            }

            if (parameters.IsCancelled)
            {
                _SampleAbortCount++;
            }
            else
            {
                _SampleAbortCount = 0;
                // The start time is kept only for items that were not cancelled, feeding the gap
                // calculation of the next build.
                _LastStartTime = parameters?.Sample?.StartTime;
            }


            if (_SampleAbortCount >= _SequenceViewModel.GetNumberOfEnabledPositions(Channel))
            {
                _IsSequenceCancelled = true;
            }

            _IsRestart = false;
        }

        private void DoSelectedSequenceItem()
        {
            DoNextSequenceItem(GetSelectedSampleParameters());
        }

        private SamplingParameters GetAutoSampleParameters()
        {
            SequenceItem sample = GetFirstAutoSampleSequenceItem();
            return BuildNormalSamplingParameters(sample);
        }

        private DataLogItem GetDataLogAndUpdateDataLogCollection(SequenceItem sample)
        {
            DataLogItem dataLogItem = _DataLogSequenceViewModel.GetMatchingDataLog(sample);

            // Create a datalog item if one doesn't exist
            if (dataLogItem == null)
            {
                dataLogItem = new DataLogItem();
                _DataLogSequenceViewModel.Collection.Add(dataLogItem);
            }

            return dataLogItem;
        }

        private SamplingParameters GetDataLoggerSamplingParameters()
        {
            SequenceItem sample = GetNextSequenceItem();

            return BuildDataLoggerSamplingParameters(sample);
        }

        private SequenceItem GetFirstAutoSampleSequenceItem()
        {
            return _SequenceViewModel.GetFirstAutoSampleItemThatCanRun(Channel, ChannelConfiguration.EnableContinuousSampling);
        }

        private SequenceItem GetFirstMissedSequenceItem()
        {
            return _SequenceViewModel.GetFirstItemMissed(Channel);
        }

        private SequenceItem GetFirstSelectedSequenceItem()
        {
            return _SequenceViewModel.GetFirstSelectedItemThatCanRun(Channel, ChannelConfiguration.EnableContinuousSampling);
        }

        private SequenceItem GetFirstStartItemThatCanRun()
        {
            return _SequenceViewModel.GetFirstStartItemThatCanRun(Channel, ChannelConfiguration.EnableContinuousSampling);
        }

        /// <summary>
        /// Resolves the position to continue after. The last sample counts only if it can no longer
        /// run; otherwise a channel without a rotary valve reports None, and one with a valve
        /// derives the position from the valve.
        /// </summary>
        private ChannelPosition GetLastChannelPositionRan()
        {
            if (_LastSampleRan != null && (!_LastSampleRan.CanRun(false)))
            {
                return _LastSampleRan.Position;
            }

            if (!ChannelConfiguration.UsesRotaryValve())
            {
                return ChannelPosition.None;
            }

            return GetLastPositionRanByCurrentRotaryPosition();
        }

        /// <summary>
        /// When the valve rests in an off position, the previous valve position is used instead of
        /// the current one.
        /// </summary>
        private ChannelPosition GetLastPositionRanByCurrentRotaryPosition()
        {
            if (!Core.CurrentRotaryPosition.IsOffPosition)
            {
                return Core.CurrentRotaryPosition.PositionAsString.ConvertToNearestChannelPosition();
            }
            else
            {
                return Core.CurrentRotaryPosition.PreviousPositionAsString.ConvertToNearestChannelPosition();
            }
        }

        private SamplingParameters GetMissedSampleParameters()
        {
            SequenceItem sample = GetFirstMissedSequenceItem();
            return BuildNormalSamplingParameters(sample);
        }

        /// <summary>
        /// Order: the running item on restart, then the next item down from the last position if it
        /// can run, then the first runnable item. The result may be null, which
        /// BuildSamplingParameters rejects.
        /// </summary>
        private SequenceItem GetNextSequenceItem()
        {
            if (_IsRestart)
            {
                return _SequenceViewModel.GetFirstItemRunning(Channel);
            }

            SequenceItem lastPositionRan = _SequenceViewModel.GetNextItemDownFromPosition(Channel, GetLastChannelPositionRan(), ChannelConfiguration.EnableContinuousSampling);

            if (lastPositionRan != null && lastPositionRan.CanRun(ChannelConfiguration.EnableContinuousSampling))
            {
                return lastPositionRan;
            }

            return _SequenceViewModel.GetFirstItemThatCanRun(Channel, ChannelConfiguration.EnableContinuousSampling); ;
        }

        private SamplingParameters GetSelectedSampleParameters()
        {
            SequenceItem sample = GetFirstSelectedSequenceItem();
            return BuildNormalSamplingParameters(sample);
        }

        private SamplingParameters GetStartItemSampleParameters()
        {
            SequenceItem sample = GetFirstStartItemThatCanRun();
            return BuildNormalSamplingParameters(sample);
        }

        /// <summary>
        /// Total volume is the sample volume plus the volume of the configured restrictor assembly,
        /// and it drives the sample interval.
        /// </summary>
        private double GetTotalVolumeML(Configuration.Models.Channel.IChannelConfiguration channelConfiguration)
        {
            return channelConfiguration.SampleVolumeML() + channelConfiguration.AssemblyVolumeML(Core.Configuration.RestrictorAssembly);
        }

        private void Initialize()
        {
            StopRunCommand = new BelradorCommand(StopRunExecute);
            _CanisterStatusHelper = new CanisterStatusHelper(EventAggregator, ChannelConfiguration, _SequenceViewModel);
        }

        private void RaiseDataLoggerCommandFinished(ZenoLoggerCommand value)
        {
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<DataLoggerCommandFinishedEvent>().Publish(new DataLoggerCommandFinishedEventArgs(value, ChannelName));
            }
        }

        /// <summary>
        /// Leaves _LastSampleRan and _MinutesBetweenScheduledItems in place, so the next run's
        /// position choice and gap can still use them.
        /// </summary>
        private void Reset()
        {
            _IsSequenceCancelled = false;
            _IsRestart = false;
            _IsCanRunError = false;
            _SampleAbortCount = 0;
            _LastStartTime = null;
        }

        private void RestartSequence()
        {
            _IsRestart = true;
            StartSequence();
        }

        private void RestartSingleSample()
        {
            _IsRestart = true;
            StartSingleSample();
        }

        private void StartAutoSample()
        {
            if (!CanRun())
            {
                return;
            }

            DoFirstAutoSampleItem();
        }

        private void StartDataLoggerSample()
        {
            if (!CanRun())
            {
                return;
            }
            DoNextSequenceItem(GetDataLoggerSamplingParameters());
        }

        private void StartMissedSample()
        {
            DoFirstMissedItem();
        }

        private void StartSelectedSample()
        {
            if (!CanSelectedItemRun())
            {
                return;
            }

            DoNextSequenceItem(GetSelectedSampleParameters());
        }

        private void StartSequence()
        {
            if (!CanRun())
            {
                return;
            }

            // Builds and runs one item per pass until no items remain or cancellation is set by
            // the abort count or StopRunCommand.
            while (CanSequenceContinue())
            {
                DoNextSequenceItem(BuildParameters());
            }
        }

        private void StartSequenceAtStartItem()
        {
            if (!CanStartItemRun())
            {
                return;
            }

            // Only the first pass starts at the marked start item; later passes follow normal
            // next-item selection.
            bool isFirstItem = true;

            while (CanSequenceContinue())
            {
                if (isFirstItem)
                {
                    DoNextSequenceItem(GetStartItemSampleParameters());
                    isFirstItem = false;
                }
                else
                {
                    DoNextSequenceItem(BuildParameters());
                }
            }
        }

        private void StartSingleSample()
        {
            if (!CanRun())
            {
                return;
            }

            DoNextSequenceItem(BuildParameters());
        }

        /// <summary>
        /// Cancellation is set before the base stop command, so a looping sequence does not start
        /// another item. Only the "DataLoggerStop" argument sends the logger its stop
        /// acknowledgement.
        /// </summary>
        private void StopRunExecute(object arg)
        {
            bool isDataLogger = false;
            if (arg != null && arg.ToString() == "DataLoggerStop")
                isDataLogger= true;

            _IsSequenceCancelled = true;
            StopCommand.Execute(null);

            if (isDataLogger)
            {
                RaiseDataLoggerCommandFinished(ZenoLoggerCommand.StopSample);
            }
        }

        #endregion METHODS
    }
}

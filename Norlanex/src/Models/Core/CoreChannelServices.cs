/*
 * Per-channel housekeeping called from each CoreChannel tick. Run does nothing for a disabled
 * channel. Otherwise it updates sequence pressure, checks the positive-off position outside
 * diagnostic mode, forwards a data logger stop to the sampling process, and, when the channel is
 * not busy, decides whether to start a sample. Start checks follow a fixed order (restart,
 * automatic sample, remote start), and at most one start is issued per run. Separately, the
 * calibrated position is set once, 15 seconds after construction.
 */
using System.Threading.Tasks;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Utils;
using Norlanex.Infrastructure.Utils.AutoSample;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.ViewModels.Channel;
using Norlanex.Modules.Sampling.Process;
using Norlanex.Modules.Sequence.Models;
using ZenoLogger.Utils;

namespace Norlanex.Models.Core
{
    internal sealed class CoreChannelServices
    {
        private AutoSampleRunHelper _AutoSampleRunHelper;
        private readonly IChannelConfiguration _ChannelConfiguration;
        private readonly CHIsBusyViewModel _CHBusyViewModel;
        private DataLoggerStopSampleHelper _DataLoggerStopSampleHelper;
        private PositiveOffVerificationHelper _PositiveOffVerificationHelper;
        private RemoteStartHelper _RemoteStartHelper;
        private RestartSampleHelper _RestartSampleHelper;
        private readonly SamplingProcess _SamplingProcess;
        private SequencePressureUpdateHelper _SequencePressureUpdateHelper;
        private SetCalibratedPositionHelper _SetCalibratedPositionHelper;
        /// <summary>
        /// Read once from application settings at construction; a later change to the setting only
        /// affects services built afterwards.
        /// </summary>
        private readonly bool _IsDiagnosticsMode;

        internal CoreChannelServices(CoreChannelParameters parameters, SamplingProcess samplingProcess)
        {
            var channel = parameters.ChannelConfiguration.Channel;
            _CHBusyViewModel = new CHIsBusyViewModel(parameters.EventAggregator, channel);

            // The channel configuration is taken from the result of ShallowCloneOfUnderLyingModel
            // and wrapped in ChannelConfigurationSub. IsEnabled, Channel and
            // EnableContinuousSampling are all read from that wrapper.
            var channelConfiguration = parameters.ViewModels.ConfigurationViewModel.ShallowCloneOfUnderLyingModel()
                .GetChannelConfiguration(channel);
            _ChannelConfiguration = new ChannelConfigurationSub(parameters.EventAggregator, channel, channelConfiguration);
            _SamplingProcess = samplingProcess;
            _IsDiagnosticsMode = Norlanex.Properties.Settings.Default.IsDiagnosticMode;

            InitializeHelpers(parameters);

            // Runs on a task continuation 15 seconds after construction, independent of the timer.
            // It therefore runs even for a channel whose timer was never started.
            // _SetCalibratedPositionHelper has already been assigned by InitializeHelpers.
            Task.Delay(15000).ContinueWith(_ => _SetCalibratedPositionHelper.RunSetCalibratedPosition());
        }

        internal void Run()
        {
            if (!_ChannelConfiguration.IsEnabled)
            {
                return;
            }

            _SequencePressureUpdateHelper.Update();

            if (!_IsDiagnosticsMode)
            {
                _PositiveOffVerificationHelper.CheckPositiveOffPosition();
            }

            // Checked before the busy test, so a stop request is forwarded even while the channel
            // is busy.
            if (_DataLoggerStopSampleHelper.IsRemoteStopRequested)
            {
                _SamplingProcess.StopRunCommand.Execute("DataLoggerStop");
            }

            if (!_CHBusyViewModel.IsBusy)
            {
                RunIdleTimeTasks();
            }
        }

        private void InitializeHelpers(CoreChannelParameters parameters)
        {
            var channel = _ChannelConfiguration.Channel;

            _SequencePressureUpdateHelper = new SequencePressureUpdateHelper(parameters.EventAggregator,
                parameters.ViewModels.SequenceViewModel, channel, parameters.ViewModels.ConfigurationViewModel);
            _AutoSampleRunHelper = new AutoSampleRunHelper(parameters.EventAggregator, _ChannelConfiguration,
                parameters.ViewModels.SequenceViewModel);
            _RestartSampleHelper = new RestartSampleHelper(parameters.ViewModels.SystemLogViewModel.GetSystemLogItem(channel));
            _RemoteStartHelper = new RemoteStartHelper(parameters.EventAggregator, channel);
            // The stop helper is keyed by the channel display name, while the other helpers take
            // the Channel value itself.
            _DataLoggerStopSampleHelper = new DataLoggerStopSampleHelper(parameters.EventAggregator, channel.GetDisplayName());
            _PositiveOffVerificationHelper = new PositiveOffVerificationHelper(parameters.EventAggregator,
                parameters.Instrument.GetFlowProfessor(channel));
            // This helper needs the benchmark collection and the channel's flow device; it is only
            // invoked by the delayed task in the constructor.
            _SetCalibratedPositionHelper = new SetCalibratedPositionHelper(parameters.EventAggregator, _ChannelConfiguration,
                parameters.Instrument.GetFlowProfessor(channel),
                parameters.ViewModels.FlowRateBenchmarksViewModel.Collection);
        }

        private void RunIdleTimeTasks()
        {
            // Scheduling is updated on every idle run, before any start check, with the same
            // continuous-sampling flag that the due check below uses.
            _AutoSampleRunHelper.ScheduleNextRun(_ChannelConfiguration.EnableContinuousSampling);

            // A pending restart wins over an automatic sample and a remote start. Each branch
            // returns after Execute, so only one start command is issued per run.
            if (_RestartSampleHelper.GetDoesSampleNeedToRestart())
            {
                _SamplingProcess.StartCommand.Execute(_RestartSampleHelper.RestartType);
                return;
            }

            if (_AutoSampleRunHelper.GetIsAutoSampleDue(_ChannelConfiguration.EnableContinuousSampling))
            {
                _SamplingProcess.StartCommand.Execute(SampleRunType.AutoSample);
                return;
            }

            // A remote start counts as a data logger start when flagged, after the flush and
            // sample minutes are copied to the sampling process; otherwise it runs as a
            // contact-closure start.
            if (_RemoteStartHelper.GetIsRemoteStartNeeded())
            {
                if (_RemoteStartHelper.IsDataLoggerRemoteStart)
                {
                    _SamplingProcess.SetDataLoggerRemoteStartParameters(_RemoteStartHelper.FlushDurationMinutes,
                        _RemoteStartHelper.SampleDurationMinutes);
                    _SamplingProcess.StartCommand.Execute(SampleRunType.DataLoggerStart);
                    return;
                }

                _SamplingProcess.StartCommand.Execute(SampleRunType.ContactClosedStart);
            }
        }
    }
}

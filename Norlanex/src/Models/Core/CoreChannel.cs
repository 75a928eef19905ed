/*
 * Per-channel timer that owns the channel's sampling, flow calibration, leak check and leak test
 * processes, and on each tick hands control to CoreChannelServices. All four processes receive
 * this channel as their core. When the configuration file failed to load, the processes and
 * services are still created, but the timer is not started and the status shows the file error
 * followed by a lock message.
 */
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.ViewModels;
using Norlanex.Modules.Configuration.ViewModels.Channel;
using Norlanex.Modules.CS1200Calibration.Process;
using Norlanex.Modules.LeakCheck.Process;
using Norlanex.Modules.LeakTest.Process;
using Norlanex.Modules.Sampling.Process;
using Norlanex.Modules.Sequence.Models;
using Norlanex.Models.Core.Base;

namespace Norlanex.Models.Core
{
    internal sealed class CoreChannel : CoreChannelBase
    {
        internal CoreChannel(CoreChannelParameters parameters) : base(parameters.EventAggregator,
            parameters.Instrument, parameters.ChannelConfiguration, parameters.LogDirectory)
        {
            Configuration = new ConfigurationSub(EventAggregator, parameters.ViewModels.ConfigurationViewModel);
            Initialize(parameters);
        }


        internal ConfigurationSub Configuration { get; private set; }

        internal CS1200CalibrationProcess CS1200CalibrationProcess { get; private set; }

        internal LeakCheckProcess LeakCheckProcess { get; private set; }

        internal LeakTestProcess LeakTestProcess { get; private set; }

        internal SamplingProcess SamplingProcess { get; private set; }

        protected override void Tick()
        {
            _Services.Run();
        }

        private void ConfigureTimer()
        {
            IsTimeOutEnabled = false;
        }

        private void Initialize(CoreChannelParameters parameters)
        {
            _IsConfigFileLoaded = parameters.ViewModels.ConfigurationViewModel.IsFileLoaded;

            SamplingProcess = new SamplingProcess(this, parameters);
            CS1200CalibrationProcess = new CS1200CalibrationProcess(this,
                parameters.ViewModels.FlowRateBenchmarksViewModel);
            LeakCheckProcess = new LeakCheckProcess(this, parameters.ViewModels.LeakCheckViewModel);
            // The leak test process gets a new, empty selection collection rather than one taken
            // from the view models.
            LeakTestProcess = new LeakTestProcess(this, parameters.ViewModels.LeakTestCollectionViewModel,
                new System.Collections.ObjectModel.ObservableCollection<Modules.LeakTest.Models.LeakTestSelectionItem>());
            // The services receive this same SamplingProcess instance, so restart, automatic and
            // remote starts act on this channel's process.
            _Services = new CoreChannelServices(parameters, SamplingProcess);

            // The early return skips ConfigureTimer and StartTimer, so Tick and the channel
            // services' Run are never reached for this instance.
            if (!_IsConfigFileLoaded)
            {
                var configurationErrorMessage = parameters.ViewModels.ConfigurationViewModel.FileErrorMessage;
                SetStatus($"{configurationErrorMessage} Instrument is locked. Please configure and save settings, then restart the software.");
                return;
            }

            ConfigureTimer();
            StartTimer();
        }
        private bool _IsConfigFileLoaded;
        private CoreChannelServices _Services;
    }
}

/*
 * Creates and loads every module view model at startup, showing splash-screen status as it goes.
 * The configuration view model is built and loaded first because the data log sequence, sequence,
 * leak check and flow rate benchmark view models each receive a shallow clone of its underlying
 * model. Each of the other view models loads its default file right after it is constructed. At
 * the end the system log gets the last reboot time, and only then is publishing enabled.
 */
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Interfaces;
using Norlanex.Infrastructure.Utils;
using Norlanex.Modules.Configuration.ViewModels;
using Norlanex.Modules.DataLog.ViewModels;
using Norlanex.Modules.FlowRateBenchmarks.ViewModels;
using Norlanex.Modules.FPCalibration.ViewModels;
using Norlanex.Modules.Override.ViewModels;
using Norlanex.Modules.Sequence.ViewModels;
using Norlanex.Modules.LeakTest.ViewModels;
using Norlanex.Modules.LeakCheck.ViewModels;
using Norlanex.Modules.SystemLog.ViewModels;
using Belrador.Common.Modules.SplashScreen;
using Prism.Events;

namespace Norlanex.Models
{
    internal sealed class ViewModels
    {
        internal ViewModels(IEventAggregator eventAggregator)
        {
            SplashScreenHelper.ShowStartUpStatus("Loading Configuration...");
            ConfigurationViewModel = new ConfigurationViewModel(eventAggregator);
            // The clones below are taken after this load, so they start from the loaded
            // configuration.
            ConfigurationViewModel.LoadDefaultFile();

            SplashScreenHelper.ShowStartUpStatus("Loading Calibration settings...");
            FPCalibrationViewModel = new FPCalibrationViewModel();
            FPCalibrationViewModel.LoadDefaultFile();

            // The clone is cast to IConfiguration here, while LeakCheckViewModel below takes it
            // without a cast.
            DataLogSequenceViewModel = new DataLogSequenceViewModel(eventAggregator, (Modules.Configuration.Models.IConfiguration)ConfigurationViewModel.ShallowCloneOfUnderLyingModel());         ////to prevent changes from being applied to the active model.
            DataLogSequenceViewModel.LoadDefaultFile();
            // Called after LoadDefaultFile, with the same event aggregator passed to the
            // constructor.
            DataLogSequenceViewModel.InitializeDataLogDataDumpHelper(eventAggregator);

            SplashScreenHelper.ShowStartUpStatus("Loading Override Settings...");
            OverrideViewModel = new OverrideViewModel();
            OverrideViewModel.LoadDefaultFile();

            SplashScreenHelper.ShowStartUpStatus("Loading Sequence Table...");
            SequenceViewModel = new SequenceViewModel(eventAggregator, (Modules.Configuration.Models.IConfiguration)ConfigurationViewModel.ShallowCloneOfUnderLyingModel());
            SequenceViewModel.LoadDefaultFile();

            LeakCheckViewModel = new LeakCheckViewModel(ConfigurationViewModel.ShallowCloneOfUnderLyingModel());     

            SystemLogViewModel = new SystemLogViewModel(eventAggregator);
            SystemLogViewModel.LoadDefaultFile();

            SplashScreenHelper.ShowStartUpStatus("Loading Flow Rate Benchmarks...");
            FlowRateBenchmarksViewModel = new FlowRateBenchmarksViewModel(
                eventAggregator,
                (Modules.Configuration.Models.IConfiguration)ConfigurationViewModel.ShallowCloneOfUnderLyingModel());  ////to prevent changes from being applied to the active model.
            FlowRateBenchmarksViewModel.LoadDefaultFile();
            LeakTestCollectionViewModel = new LeakTestCollectionViewModel();
            LeakTestCollectionViewModel.LoadDefaultFile();

            var lastRebootTime = LastBootTimeHelper.GetLastRebootTime();
            // The reboot time is set before EnablePublishing, so it is already in place when
            // publishing starts.
            SystemLogViewModel.SetRebootTime(lastRebootTime);
            SystemLogViewModel.EnablePublishing();
        }

        internal ConfigurationViewModel ConfigurationViewModel { get; }
        internal DataLogSequenceViewModel DataLogSequenceViewModel { get; }
        internal FlowRateBenchmarksViewModel FlowRateBenchmarksViewModel { get; }
        internal LeakCheckViewModel LeakCheckViewModel { get; }
        internal LeakTestCollectionViewModel LeakTestCollectionViewModel { get; }
        internal OverrideViewModel OverrideViewModel { get; }
        internal SequenceViewModel SequenceViewModel { get; }
        internal SystemLogViewModel SystemLogViewModel { get; }
        internal FPCalibrationViewModel FPCalibrationViewModel { get; }
    }
}

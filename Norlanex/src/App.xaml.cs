using System.Windows;
using Belrador.Common.Modules.SplashScreen;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Utils.WatchDog;
using Norlanex.Models;
using Norlanex.Models.Core;
using Norlanex.Shell;
using Prism.Events;

namespace Norlanex
{
    /// <summary>
    /// The station program's start: folders and the Unicard file first, then the watchdog, the instrument and its
    /// view models, the core processes and the navigation, shown in the main window.
    /// </summary>
    public partial class App : Application
    {
        private BootUpParameters _BootUpParameters;
        private Core _Core;
        private WatchDogServiceHelper _WatchDog;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            SplashScreenHelper.SplashScreen = new SplashScreenView();
            SplashScreenHelper.Show("1900");

            // The Unicard controller reads Calibration\Unicard20.xml, so the file is installed before the instrument.
            Paths.Current.CreateDirectories();
            Files.Current.InstallUnicards();

            _WatchDog = new WatchDogServiceHelper();
            _WatchDog.StartWatchDogService();
            _WatchDog.SetWatchDogToHighPriority();

            var eventAggregator = new EventAggregator();
            _BootUpParameters = BootUpParametersFactory.Create(eventAggregator);
            _Core = CoreFactory.Create(_BootUpParameters);

            var navigation = new NavigationBuilder(_BootUpParameters, _Core);
            navigation.Build();

            MainWindow = new MainWindow { DataContext = navigation };
            MainWindow.Show();
            SplashScreenHelper.Close();

            // Late subscribers, the views among them, get the current values.
            _BootUpParameters.Instrument.Refresh();
            _BootUpParameters.ViewModels.ConfigurationViewModel.Refresh();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _BootUpParameters?.EventAggregator.GetEvent<AppShuttingDownEvent>().Publish(new AppShuttingDownEventArgs());
            _Core?.Dispose();
            _BootUpParameters?.Instrument.ShutDown();
            // The station stops on purpose: the watchdog must not count missed heartbeats and restart the machine.
            _WatchDog?.StopWatchDogService();
            base.OnExit(e);
        }
    }
}

/*
 * Defines the splash window that SplashScreenHelper drives. It exposes its title text, topmost
 * flag, size and startup status as WPF dependency properties, whose registered defaults apply
 * until the helper sets them.
 */
using System.Windows;
using System.Windows.Threading;

namespace Belrador.Common.Modules.SplashScreen
{
    public partial class SplashScreenView : Window
    {
        /// <summary>
        /// Registered defaults: topmost true, height 640, width 800, status empty. A dependency
        /// property keeps the last value set, so one instance shown twice keeps its earlier
        /// settings.
        /// </summary>
        public static readonly DependencyProperty IsTopMostWindowProperty = DependencyProperty.Register("IsTopMostWindow", typeof(bool), typeof(SplashScreenView), new PropertyMetadata(true));
        public static readonly DependencyProperty ApplicationNameProperty = DependencyProperty.Register("ApplicationName", typeof(string), typeof(SplashScreenView), new PropertyMetadata("Belrador Application"));

        public static readonly DependencyProperty SplashScreenHeightProperty =
            DependencyProperty.Register("SplashScreenHeight", typeof (double), typeof(SplashScreenView), new PropertyMetadata(640.0));

        public static readonly DependencyProperty SplashScreenWidthProperty =
            DependencyProperty.Register("SplashScreenWidth", typeof(double), typeof(SplashScreenView), new PropertyMetadata(800.0));

        public static readonly DependencyProperty StartUpStatusProperty =
            DependencyProperty.Register("StartUpStatus", typeof(string), typeof(SplashScreenView),
                new PropertyMetadata(""));

        public SplashScreenView()
        {
            InitializeComponent();
            
            // The handler is attached to this window's dispatcher, so it sees unhandled exceptions
            // from any work run on that thread.
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
        }

        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Pauses execution in an attached debugger.
            System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// WPF bindings read and write the registered property directly rather than through these
        /// wrappers, so any logic added to the setters would be skipped.
        /// </summary>
        public bool IsTopMostWindow
        {
            get { return (bool) GetValue(IsTopMostWindowProperty); } 
            set { SetValue(IsTopMostWindowProperty, value); }
        }

        public string ApplicationName
        {
            get { return (string)GetValue(ApplicationNameProperty); }
            set { SetValue(ApplicationNameProperty, value); }
        }

        public double SplashScreenHeight
        {
            get { return (double)GetValue(SplashScreenHeightProperty); }
            set { SetValue(SplashScreenHeightProperty, value); }
         }

        public double SplashScreenWidth
        {
            get { return (double)GetValue(SplashScreenWidthProperty); }
            set { SetValue(SplashScreenWidthProperty, value); }
        }

        public string StartUpStatus
        {
            get { return (string)GetValue(StartUpStatusProperty); }
            set { SetValue(StartUpStatusProperty, value); }
        }
    }
}

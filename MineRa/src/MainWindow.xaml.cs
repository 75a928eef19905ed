/*
 * Runs as a tray application: the window hides at startup and a notification-area icon stands in
 * for it. Double-clicking the icon brings the window back, and minimizing it sends the window back
 * to the tray. OnStateChanged keeps icon visibility, taskbar presence and window visibility in
 * step with WindowState. Creating the view model here is what starts the watchdog timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;

namespace MineRa
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private System.Windows.Forms.NotifyIcon icon = new System.Windows.Forms.NotifyIcon();
        public MainWindow()
        {
            InitializeComponent();
            // The watchdog runs in the view model, so the window starts it.
            DataContext = new MainWindowViewModel();
            icon.Icon = new System.Drawing.Icon(System.Drawing.SystemIcons.Shield, 40, 40);
            icon.Text = "1900 Watch Dog";

            icon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(icon_MouseDoubleClick);
            icon.Visible = true;
            this.WindowState = System.Windows.WindowState.Minimized;
            this.Visibility = Visibility.Hidden;
        }

        private void icon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The three settings below change together, mirroring the Normal branch of
            // OnStateChanged.
            this.WindowState = System.Windows.WindowState.Normal;
            icon.Visible = false;
            this.ShowInTaskbar = true;
            this.Visibility = Visibility.Visible;
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            // A Maximized state matches neither branch, so the icon and window visibility stay as
            // they were.
            if (WindowState.Equals(System.Windows.WindowState.Minimized))
            {
                icon.Visible = true;
                this.ShowInTaskbar = false;
                this.Visibility = Visibility.Hidden;
            }
            else if (WindowState.Equals(System.Windows.WindowState.Normal))
            {
                icon.Visible = false;
                this.ShowInTaskbar = true;
                this.Visibility = Visibility.Visible;
            }
        }
    }
}

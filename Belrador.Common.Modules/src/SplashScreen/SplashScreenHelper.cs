/*
 * Shares one splash window among the whole application through a static property and changes it
 * from any thread. Callers first assign SplashScreen, then call Show, and later update the status
 * or window style and finally Close. Each change made from a thread that does not own the window
 * starts a short-lived STA thread that marshals the change onto the window's dispatcher, so the
 * caller returns without waiting. Two auto-reset events let other threads wait until the window
 * has been shown or closed.
 */
using System;
using System.Threading;

namespace Belrador.Common.Modules.SplashScreen
{
    public static class SplashScreenHelper
    {
        /// <summary>
        /// Auto-reset handles release a single waiting thread per Set and then return to
        /// unsignalled, so a second waiter blocks until the next Show or Close.
        /// </summary>
        public static EventWaitHandle IsSplashScreenClosed { get; } = new EventWaitHandle(false, EventResetMode.AutoReset);
        public static EventWaitHandle IsSplashScreenShown { get; } = new EventWaitHandle(false, EventResetMode.AutoReset);

        /// <summary>
        /// Every method below works on this instance; while it is null, Show, Close,
        /// ShowWindowControls and ShowStartUpStatus do nothing.
        /// </summary>
        public static SplashScreenView SplashScreen { get; set; }

        public static void Close()
        {
            try
            {
                if (SplashScreen == null)
                {
                    return;
                }
                // CheckAccess is false when the caller is not the thread that owns the window, and
                // touching the window from there would throw.
                if (SplashScreen.Dispatcher.CheckAccess() == false)
                {
                    var splashScreenCloseThread = new Thread(() =>
                    {
                        // Invoke is synchronous, so the closed event is signalled only after Close
                        // has run on the window's own thread.
                        SplashScreen.Dispatcher.Invoke(() =>
                        {
                            SplashScreen.Close();
                            IsSplashScreenClosed.Set();
                        });
                    });
                    //This probably isn't necessary as we don't use this thread for anything except closing
                    // but it won't hurt anything. 
                    //(the SplashScreenHelper.SplashScreen instance keeps track of the instance of the window)
                    splashScreenCloseThread.SetApartmentState(ApartmentState.STA);
                    splashScreenCloseThread.Start();
                }
                else
                {
                    SplashScreen.Close();
                    IsSplashScreenClosed.Set();
                }
            }
            catch (Exception)
            {

            }
        }        

        /// <summary>
        /// Runs directly with no dispatcher check, so it must be called on the thread that owns the
        /// window. This overload defaults to not topmost, while the sized overload below defaults
        /// to topmost.
        /// </summary>
        public static void Show(string applicationName, bool isTopMostWindow = false)
        {
            if (SplashScreen != null)
            {
                SplashScreen.Title = applicationName;
                SplashScreen.IsTopMostWindow = isTopMostWindow;
                SplashScreen.ApplicationName = applicationName;
                SplashScreen.Show();
                // Signalled after Show returns, so a thread waiting on this handle resumes once
                // the window has been asked to appear.
                IsSplashScreenShown?.Set();
            }
        }

        public static void SetIsTopmostWindow(bool isTopMostWindow)
        {
            // Unlike the other methods, this one has no null check on SplashScreen before reading
            // its dispatcher.
            if (SplashScreen.Dispatcher.CheckAccess() == false)
            {
                var splashScreenTopMostThread = new Thread(() =>
                {
                    SplashScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        SplashScreen.IsTopMostWindow = isTopMostWindow;
                    }));
                    // An empty Invoke at ApplicationIdle priority blocks this helper thread until
                    // the dispatcher has finished all higher-priority work queued ahead of it.
                    SplashScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() => { }));
                });
                splashScreenTopMostThread.SetApartmentState(ApartmentState.STA);
                splashScreenTopMostThread.Start();
            }
            else
            {
                SplashScreen.IsTopMostWindow = isTopMostWindow;
            }
        }

        public static void ShowWindowControls()
        {
            if (SplashScreen == null)
            {
                return;
            }
            if (SplashScreen.Dispatcher.CheckAccess() == false)
            {
                var windowControlsThread = new Thread(() =>
                {
                    SplashScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        SplashScreen.WindowStyle = System.Windows.WindowStyle.ToolWindow;
                    }));
                    SplashScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() => { }));//wait for rest of application to load
                });
                windowControlsThread.SetApartmentState(ApartmentState.STA);
                windowControlsThread.Start();
            }
            else
            {
                SplashScreen.WindowStyle = System.Windows.WindowStyle.ToolWindow;
            }
        }

        /// <summary>
        /// Sets the size before Show so that the window opens at the requested height and width
        /// rather than at the defaults of 640 by 800.
        /// </summary>
        public static void Show(string applicationName, double splashScreenHeight, double splashScreenWidth, bool isTopMostWindow = true)
        {
            if (SplashScreen != null)
            {
                SplashScreen.SplashScreenHeight = splashScreenHeight;
                SplashScreen.SplashScreenWidth = splashScreenWidth;
                SplashScreen.Title = applicationName;
                SplashScreen.IsTopMostWindow = isTopMostWindow;
                SplashScreen.ApplicationName = applicationName;
                SplashScreen.Show();
                IsSplashScreenShown?.Set();
            }
        }

        public static void ShowStartUpStatus(string startUpStatus)
        {
            if (SplashScreen == null)
            {
                return;
            }
            if (SplashScreen.Dispatcher.CheckAccess() == false)
            {
                var startUpStatusThread = new Thread(() =>
                {
                    SplashScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        SplashScreen.StartUpStatus = startUpStatus;
                    }));
                    // The off-thread path also brings the window to the front after each status
                    // change.
                    SplashScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        SplashScreen.Activate();
                    }));
                    SplashScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() => { }));//wait for rest of application to load
                });
                startUpStatusThread.SetApartmentState(ApartmentState.STA);
                startUpStatusThread.Start();
            }
            else
            {
                // On the owning thread only the status text is set; the window is not activated
                // here.
                SplashScreen.StartUpStatus = startUpStatus;
            }
        }
    }
}

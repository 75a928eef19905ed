using Prism.Mvvm;
using System;
using System.Timers;

namespace Belrador.Common.Modules.Timers
{
    /// <summary>
    /// Periodic worker built on a System.Timers.Timer. Each elapsed event runs Tick once, unless a
    /// skip, stop, error, timeout or continue flag says to stop. It also ends the run after
    /// TimeOutMinutes.
    /// </summary>
    public abstract class AbstractTimer : BindableBase, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Re-entry guard. While one elapsed handler is running, further elapsed events that fire
        /// on other pool threads return at once.
        /// </summary>
        private bool _IsTickRunning;
        private Timer _Tmr;
        private bool _Disposed;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Interval is in milliseconds. The default of 500 gives two ticks per second.
        /// </summary>
        public AbstractTimer(int interval = 500)
        {
            Interval = interval;

            Initialize();
        }

        #endregion Constructors

        #region Properties

        public int Interval { get; private set; }

        /// <summary>
        /// Gets the is timer enabled.
        /// </summary>
        public bool IsEnabled => Tmr != null && Tmr.Enabled;

        /// <summary>
        /// Gets or sets a value indicating whether [is errored].
        /// </summary>
        /// <value><c>true</c> if [is errored]; otherwise, <c>false</c>.</value>
        public bool IsErrored { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is skipped].
        /// </summary>
        /// <value><c>true</c> if [is skipped]; otherwise, <c>false</c>.</value>
        public bool IsSkipped { set; get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can continue.
        /// </summary>
        /// <value><c>true</c> if this instance can continue; otherwise, <c>false</c>.</value>
        public bool CanContinue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is continued.
        /// </summary>
        /// <value><c>true</c> if this instance is continued; otherwise, <c>false</c>.</value>
        public bool IsContinued { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is stopped].
        /// </summary>
        /// <value><c>true</c> if [is stopped]; otherwise, <c>false</c>.</value>
        public bool IsStopped { set; get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is timed out.
        /// </summary>
        /// <value><c>true</c> if this instance is timed out; otherwise, <c>false</c>.</value>
        public bool IsTimedOut { set; get; }

        /// <summary>
        /// Gets or sets a value indicating whether [timer enabled time out].
        /// </summary>
        /// <value><c>true</c> if [timer enabled time out]; otherwise, <c>false</c>.</value>
        public bool IsTimeOutEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is timer running.
        /// </summary>
        /// <value><c>true</c> if this instance is timer running; otherwise, <c>false</c>.</value>
        public bool IsTimerRunning { get; private set; }

        /// <summary>
        /// Gets or sets the time out minutes.
        /// </summary>
        /// <value>The time out minutes.</value>
        public double TimeOutMinutes { get; set; }

        /// <summary>
        /// Gets the timer start time.
        /// </summary>
        /// <value>The timer start time.</value>
        public DateTime TimerStartTime { get; private set; }

        /// <summary>
        /// Gets or sets the TMR.
        /// </summary>
        /// <value>The TMR.</value>
        private Timer Tmr
        {
            // Setting the timer moves the Elapsed handler from the old instance to the new one, so
            // the handler is never attached twice.
            get { return _Tmr; }

            set
            {
                if (_Tmr != null) { _Tmr.Elapsed -= Tmr_Elapsed; }

                _Tmr = value;

                if (_Tmr != null) { _Tmr.Elapsed += Tmr_Elapsed; }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Resets the timer start time.
        /// </summary>
        public void ResetTimerStartTime()
        {
            TimerStartTime = DateTime.Now;
        }

        /// <summary>
        /// Starts the timer.
        /// </summary>
        protected virtual void StartTimer()
        {
            // IsTimerRunning is set before the timer starts, so a DoWork loop that checks it right
            // after this call does not exit early.
            IsTimerRunning = true;

            // The timeout counts from this moment. ResetTimerStartTime moves it forward without
            // stopping the timer.
            TimerStartTime = DateTime.Now;

            Tmr.Start();
        }

        /// <summary>
        /// Stops the timer.
        /// </summary>
        protected void StopTimer()
        {
            // Only stops the underlying timer. IsTimerRunning is left as it was; it is cleared
            // only inside Tmr_Elapsed.
            Tmr.Stop();
        }

        /// <summary>
        /// Determines whether this instance can tick run.
        /// </summary>
        /// <returns><c>true</c> if this instance can tick run; otherwise, <c>false</c>.</returns>
        protected virtual bool CanTickRun()
        {
            // A tick runs only when no terminal flag is set. Continue ends the tick only when
            // CanContinue and IsContinued are both true.
            return
                IsErrored ||
                IsSkipped ||
                IsTimedOut ||
                IsStopped ||
                (CanContinue && IsContinued) ? false : true;
        }

        private void TickWrapper()
        {
            try
            {
                if (!CanTickRun()) { return; }

                OnTickBeginning();

                Tick();
            }
            catch (Exception e)
            {
                // The exception is stored before OnErrorThrown runs, so it can still be read if
                // the handler throws. The base handler always throws.
                Exception = e;
                OnErrorThrown(e);
            }
        }

        /// <summary>
        /// Gets the exception.
        /// </summary>
        /// <value>The exception.</value>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Executes the tick.
        /// </summary>
        protected abstract void Tick();

        /// <summary>
        /// Executes the tick beginning.
        /// </summary>
        protected virtual void OnTickBeginning()
        {
        }

        /// <summary>
        /// Executes the error thrown.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <exception cref="Exception">
        /// Always thrown, named after the type and wrapping <paramref name="ex"/>.
        /// </exception>
        protected virtual void OnErrorThrown(Exception ex)
        {
            // This escapes from TickWrapper into the timer's elapsed handler, which stops the timer,
            // sets IsErrored and clears _IsTickRunning before passing it on.
            throw new Exception($@"{GetType().Name}", ex);
        }

        private void Initialize()
        {
            // Default timeout is 60 minutes. With the default 500 ms interval that is about 7200
            // ticks before IsTimedOut is set.
            TimeOutMinutes = 60;

            IsSkipped = false;
            IsErrored = false;
            IsTimeOutEnabled = true;
            IsTimerRunning = false;
            IsTimedOut = false;

            Tmr = new Timer(Interval);
        }

        #endregion Methods

        #region NotImplementedProperties

        /// <summary>
        /// Gets the elapsed.
        /// </summary>
        /// <value>The elapsed.</value>
        public virtual TimeSpan Elapsed
        {
            get
            {
                // Measured from TimerStartTime. Before any start this is DateTime.MinValue, which
                // gives a very large value.
                return DateTime.Now.Subtract(TimerStartTime);
            }

            protected set
            {
                throw new NotImplementedException();
            }
        }

        #endregion NotImplementedProperties

        #region EventHandlers

        private void Tmr_Elapsed(object sender, ElapsedEventArgs e)
        {
            // This check-then-set is not atomic, so two pool threads can still both pass it.
            if (_IsTickRunning) { return; }

            _IsTickRunning = true;

            IsTimerRunning = true;

            // Skip and stop are checked before Tick runs, so a step marked skipped never ticks
            // again.
            if (IsSkipped || IsStopped)
            {
                Tmr.Stop();
                _IsTickRunning = false;
                IsTimerRunning = false;
                return;
            }

            try
            {
                TickWrapper();
            }
            catch
            {
                Tmr.Stop();
                IsErrored = true;
                IsTimerRunning = false;
                _IsTickRunning = false;
                throw;
            }

            // The timeout is checked only after a tick, and never once IsErrored is set. A tick
            // that itself takes long pushes the detection later.
            if (IsTimeOutEnabled && IsErrored == false)
            {
                // Example: started at 10:00:00 with TimeOutMinutes of 0.5, the first tick at or
                // after 10:00:30 sets IsTimedOut.
                if (DateTime.Now.Subtract(TimerStartTime).TotalMinutes >= TimeOutMinutes)
                {
                    Tmr.Stop();
                    _IsTickRunning = false;
                    IsTimerRunning = false;
                    IsTimedOut = true;
                    return;
                }
            }

            _IsTickRunning = false;
        }

        #endregion EventHandlers

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="AbstractTimer"/> class.
        /// </summary>
        ~AbstractTimer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases resources, events, and handlers associated
        /// with this timer.
        /// </summary>
        /// <param name="disposing">
        /// If set to <c>true</c>, this method is being called
        /// as a result of a direct invocation.
        /// <para>
        /// If set to <c>false</c>, this method was invoked by
        /// the finalizer which should only happen if <see cref="Dispose()"/>
        /// was not called.
        /// </para>
        /// </param>
        /// <remarks>
        /// Although it's possible for callers outside this class
        /// to call this method With <paramref name="disposing"/> = <c>false</c>,
        /// that serves no practical purpose because only this class itself
        /// has a reference to the internal <see cref="Timer"/>.
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls do nothing. The finalizer path skips the timer, because it may already
            // have been finalized.
            if (_Disposed) { return; }

            if (disposing)
            {
                if (_Tmr != null)
                {
                    // The handler is detached before the stop, so no further tick runs on a
                    // disposed instance.
                    _Tmr.Elapsed -= Tmr_Elapsed;

                    _Tmr.Stop();
                    _Tmr.Dispose();
                }
            }

            _Disposed = true;
        }

        #endregion IDisposable Implementation
    }
}

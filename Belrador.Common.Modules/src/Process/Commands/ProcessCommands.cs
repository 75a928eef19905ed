/*
 * Runs a supplied process delegate behind four bound commands and keeps two volatile flags that
 * both the caller's thread and a thread-pool task read and write. Start sets the running flag and
 * refreshes every CanExecute before queuing the delegate. The task's finally block clears the
 * flags, raises Completed and refreshes again. The continue flag starts false for each run, so
 * EnableContinue has to be called during a run before Continue can execute.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Belrador.MVVM.Commands;

namespace Belrador.Common.Modules.Process.Commands
{
    /// <summary>
    /// The command holder behind ProcessBase. Start runs the process off the caller's thread and
    /// raises Completed when it returns; Stop, Skip and Continue only raise their events and can
    /// execute only while the process runs. Continue also waits for EnableContinue.
    /// </summary>
    public sealed class ProcessCommands : IProcessCommands, IDisposable
    {
        #region Fields

        /// <summary>
        /// Run by Start on a pool thread with the command parameter; its bool result is discarded.
        /// </summary>
        private readonly Func<object, bool> _PerformProcess;

        /// <summary>
        /// Null means Start needs only the not-running condition.
        /// </summary>
        private Func<bool> _StartCanExecuteFunction;

        /// <summary>
        /// Volatile because it is written on the pool thread in the finally block and read by
        /// CanExecute on the caller's thread.
        /// </summary>
        private volatile bool _IsRunning;

        /// <summary>
        /// Cleared when a run ends, so an EnableContinue from an earlier run does not carry over.
        /// </summary>
        private volatile bool _IsContinueEnabled;

        private bool _Disposed;

        #endregion Fields

        #region Constructors

        public ProcessCommands(Func<object, bool> performProcess)
        {
            // A null delegate throws here.
            _PerformProcess = performProcess ?? throw new ArgumentNullException(nameof(performProcess));

            StartCommand = new BelradorCommand(StartExecute, StartCanExecute);
            // Stop and Skip share one predicate, so both can execute exactly while a run is in
            // progress.
            StopCommand = new BelradorCommand(StopExecute, IsRunningCanExecute);
            SkipCommand = new BelradorCommand(SkipExecute, IsRunningCanExecute);
            ContinueCommand = new BelradorCommand(ContinueExecute, ContinueCanExecute);
        }

        #endregion Constructors

        #region Events

        public event EventHandler StartCommandExecuting;

        public event EventHandler StopCommandExecuting;

        public event EventHandler SkipCommandExecuting;

        public event EventHandler ContinueCommandExecuted;

        /// <summary>
        /// Raised on the pool thread, after both flags are cleared, so handlers see the process as
        /// stopped and must marshal any UI work themselves.
        /// </summary>
        public event EventHandler Completed;

        #endregion Events

        #region Properties

        public BelradorCommand ContinueCommand { get; }

        public BelradorCommand SkipCommand { get; }

        public BelradorCommand StartCommand { get; }

        public BelradorCommand StopCommand { get; }

        #endregion Properties

        #region Methods

        public void DisableAllCommands()
        {
            StartCommand.Disable();
            StopCommand.Disable();
            SkipCommand.Disable();
            ContinueCommand.Disable();
        }

        public void DisableContinue()
        {
            _IsContinueEnabled = false;
            // Continue still needs a run in progress, so enabling it while idle has no effect
            // until Start.
            ContinueCommand.RaiseCanExecuteChanged();
        }

        public void EnableAllCommands()
        {
            StartCommand.Enable();
            StopCommand.Enable();
            SkipCommand.Enable();
            ContinueCommand.Enable();
        }

        public void EnableContinue()
        {
            _IsContinueEnabled = true;
            ContinueCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// An extra condition for Start, checked besides the process not running.
        /// </summary>
        public void SetStartCanExecuteFunction(Func<bool> startCanExecuteFunction)
        {
            _StartCanExecuteFunction = startCanExecuteFunction;
            StartCommand.RaiseCanExecuteChanged();
        }

        private bool ContinueCanExecute(object arg)
        {
            return _IsRunning && _IsContinueEnabled;
        }

        private void ContinueExecute(object obj)
        {
            ContinueCommandExecuted?.Invoke(this, EventArgs.Empty);
        }

        private bool IsRunningCanExecute(object arg)
        {
            return _IsRunning;
        }

        private void RaiseAllCanExecuteChanged()
        {
            StartCommand.RaiseCanExecuteChanged();
            StopCommand.RaiseCanExecuteChanged();
            SkipCommand.RaiseCanExecuteChanged();
            ContinueCommand.RaiseCanExecuteChanged();
        }

        private void SkipExecute(object obj)
        {
            SkipCommandExecuting?.Invoke(this, EventArgs.Empty);
        }

        private bool StartCanExecute(object arg)
        {
            // Example: while running this gives false whatever the extra condition says; idle with
            // no condition set gives true.
            return !_IsRunning && (_StartCanExecuteFunction?.Invoke() ?? true);
        }

        /// <summary>
        /// A second Start while the process runs is ignored. The command parameter is handed to
        /// the process; an exception from it is traced and still ends in Completed.
        /// </summary>
        private void StartExecute(object parameter)
        {
            // Returns without raising any event when a run is in progress or after Dispose.
            if (_IsRunning || _Disposed)
            {
                return;
            }

            // Set before the refresh, so Start then reads false and Stop and Skip read true.
            _IsRunning = true;

            StartCommandExecuting?.Invoke(this, EventArgs.Empty);

            RaiseAllCanExecuteChanged();

            // Not awaited, so StartExecute returns to the caller while the process runs.
            Task.Run(() =>
            {
                try
                {
                    _PerformProcess(parameter);
                }
                catch (Exception ex)
                {
                    // The exception is traced and not rethrown, so the finally block still ends
                    // the run.
                    Trace.TraceError($"ProcessCommands: the process threw {ex}");
                }
                finally
                {
                    _IsRunning = false;
                    _IsContinueEnabled = false;

                    Completed?.Invoke(this, EventArgs.Empty);

                    // This refresh runs on the pool thread, after the Completed handlers have
                    // returned.
                    RaiseAllCanExecuteChanged();
                }
            });
        }

        private void StopExecute(object obj)
        {
            StopCommandExecuting?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // A second Dispose does nothing; after the first, StartExecute also returns early.
            if (_Disposed)
            {
                return;
            }

            StartCommand.Dispose();
            StopCommand.Dispose();
            SkipCommand.Dispose();
            ContinueCommand.Dispose();

            _Disposed = true;
        }

        #endregion Methods
    }
}

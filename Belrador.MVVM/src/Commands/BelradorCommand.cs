using System;
using System.Threading;
using System.Windows.Input;

namespace Belrador.MVVM.Commands
{
    /// <summary>
    /// Command for binding view model actions. It can be switched off with <see cref="Disable"/> whatever its predicate
    /// says, and reports <see cref="IsBusy"/> while its action runs.
    /// </summary>
    public class BelradorCommand : ICommand, IDisposable
    {
        private Action<object> _Execute;
        private Func<object, bool> _CanExecute;
        private readonly bool _IsRequeryOnCommandManager;
        private EventHandler _CanExecuteChanged;
        // The context the command was created on (the UI thread's, for a view model); a bound button may only update there.
        private readonly SynchronizationContext _CreatedOnContext = SynchronizationContext.Current;
        private readonly Thread _CreatedOnThread = Thread.CurrentThread;

        public BelradorCommand(Action<object> execute)
            : this(execute, null, false)
        {
        }

        public BelradorCommand(Action<object> execute, bool isRequeryOnCommandManager)
            : this(execute, null, isRequeryOnCommandManager)
        {
        }

        public BelradorCommand(Action<object> execute, Func<object, bool> canExecute)
            : this(execute, canExecute, false)
        {
        }

        /// <param name="isRequeryOnCommandManager">true: CanExecute is also asked again whenever WPF's CommandManager
        /// suggests it; false: only when <see cref="RaiseCanExecuteChanged"/>, Enable or Disable is called.</param>
        public BelradorCommand(Action<object> execute, Func<object, bool> canExecute, bool isRequeryOnCommandManager)
        {
            _Execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _CanExecute = canExecute;
            _IsRequeryOnCommandManager = isRequeryOnCommandManager;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                _CanExecuteChanged += value;
                if (_IsRequeryOnCommandManager) AddRequerySuggested(value);
            }
            remove
            {
                _CanExecuteChanged -= value;
                if (_IsRequeryOnCommandManager) RemoveRequerySuggested(value);
            }
        }

        // Kept apart so that CommandManager (PresentationCore) is loaded only by commands that requery on it.
        private static void AddRequerySuggested(EventHandler handler) => CommandManager.RequerySuggested += handler;

        private static void RemoveRequerySuggested(EventHandler handler) => CommandManager.RequerySuggested -= handler;

        public bool IsEnabled { get; private set; } = true;

        /// <summary>
        /// True while the action runs.
        /// </summary>
        public bool IsBusy { get; private set; }

        public bool CanExecute(object parameter)
        {
            return IsEnabled && (_CanExecute == null || _CanExecute(parameter));
        }

        public void Execute(object parameter)
        {
            IsBusy = true;
            try
            {
                _Execute?.Invoke(parameter);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void Enable()
        {
            IsEnabled = true;
            RaiseCanExecuteChanged();
        }

        public void Disable()
        {
            IsEnabled = false;
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Raised at once on the context the command was created on; called from another thread, it is posted there.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (_CreatedOnContext != null && Thread.CurrentThread != _CreatedOnThread)
            {
                _CreatedOnContext.Post(_ => _CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
                return;
            }
            _CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            _CanExecuteChanged = null;
            _Execute = null;
            _CanExecute = null;
        }
    }
}

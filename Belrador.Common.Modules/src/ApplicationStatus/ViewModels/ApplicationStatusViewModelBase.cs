/*
 * Combines six single-value child view models behind one object with read-only facade properties:
 * elapsed time, error, status, busy flag, start time and up time. Each constructor builds all six
 * children. The two aggregator constructors then subscribe to every child's PropertyChanged and
 * re-raise it under the same property name, so a binding on this object refreshes when a child
 * changes. The filtered constructor passes the process name and group only to the elapsed, error,
 * status and busy children. Dispose detaches these handlers before disposing the children.
 */
using System;
using System.ComponentModel;
using Belrador.Common.Modules.Process;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels
{
    /// <summary>
    /// Application Status Base ViewModel
    /// </summary>
    public abstract class ApplicationStatusViewModelBase : BelradorViewModelBase, IDisposable, IProcessStatus
    {
        #region Private Fields

        /// <summary>
        /// Every constructor assigns all six fields with new, so none is null after construction;
        /// the null checks below depend on nothing else.
        /// </summary>
        private readonly ApplicationStartViewModel _ApplicationStartViewModel;
        private readonly ApplicationUpTimeViewModel _ApplicationUpTimeViewModel;
        private readonly ElapsedViewModel _ElapsedViewModel;
        private readonly ErrorViewModel _ErrorViewModel;
        private readonly IsBusyViewModel _IsBusyViewModel;
        private readonly StatusViewModel _StatusViewModel;
        private bool _Disposed;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// default constructor (DesignTime support)
        /// </summary>
        public ApplicationStatusViewModelBase()
        {
            // The design-time constructor uses the children's parameterless constructors and never
            // calls SubscribeToEvents, so child changes are not relayed from this object.
            _ElapsedViewModel = new ElapsedViewModel();
            _ErrorViewModel = new ErrorViewModel();
            _StatusViewModel = new StatusViewModel();
            _IsBusyViewModel = new IsBusyViewModel();
            _ApplicationStartViewModel = new ApplicationStartViewModel();
            _ApplicationUpTimeViewModel = new ApplicationUpTimeViewModel();
        }

        /// <summary>
        /// ErrorViewModel.Clear sets Error to an empty string; when built with an aggregator, the
        /// child's Error notification is relayed by Subscribed_PropertyChanged.
        /// </summary>
        protected void ClearError()
        {
            _ErrorViewModel.Clear();
        }

        /// <summary>
        /// Application Status Base ViewModel
        /// </summary>
        /// <param name="eventAggregator">The Prism event aggregator</param>
        public ApplicationStatusViewModelBase(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            _ElapsedViewModel = new ElapsedViewModel(eventAggregator);
            _ErrorViewModel = new ErrorViewModel(eventAggregator);
            _StatusViewModel = new StatusViewModel(eventAggregator);
            _IsBusyViewModel = new IsBusyViewModel(eventAggregator);
            _ApplicationStartViewModel = new ApplicationStartViewModel(eventAggregator);
            _ApplicationUpTimeViewModel = new ApplicationUpTimeViewModel(eventAggregator);

            // Runs after all six assignments because it attaches to whatever the fields hold at
            // that moment.
            SubscribeToEvents();
        }

        /// <summary>
        /// Application Status Base ViewModel using a filtered event.
        /// </summary>
        /// <param name="eventAggregator">The Prism event aggregator</param>
        /// <param name="processName">Filters on Process Name</param>
        /// <param name="useProcessName">If TRUE, filters using Process Name.</param>
        /// <param name="processGroup">Filters on Process Group</param>
        /// <param name="useProcessGroup">If TRUE, filters using Process Group.</param>
        public ApplicationStatusViewModelBase(IEventAggregator eventAggregator, string processName, bool useProcessName,
                                              string processGroup = null, bool useProcessGroup = false)
        {
            // This overload calls the base's parameterless constructor, so the aggregator reaches
            // only the children. Elapsed, error, status and busy receive identical filter
            // arguments, so all four follow the same process name and group.
            _ElapsedViewModel = new ElapsedViewModel(eventAggregator, processName, useProcessName,
                                                     processGroup, useProcessGroup);

            _ErrorViewModel = new ErrorViewModel(eventAggregator, processName, useProcessName,
                                                 processGroup, useProcessGroup);

            _StatusViewModel = new StatusViewModel(eventAggregator, processName, useProcessName,
                                                   processGroup, useProcessGroup);

            _IsBusyViewModel = new IsBusyViewModel(eventAggregator, processName, useProcessName,
                                                   processGroup, useProcessGroup);

            // Start time and up time get no filter arguments, and their callbacks apply no process
            // filter.
            _ApplicationStartViewModel = new ApplicationStartViewModel(eventAggregator);

            _ApplicationUpTimeViewModel = new ApplicationUpTimeViewModel(eventAggregator);

            SubscribeToEvents();
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Elapsed time.
        /// </summary>
        public virtual string Elapsed
        {
            get
            {
                // The custom hh\:mm\:ss format shows only the hours component (0–23) and drops
                // days. For example, 1 day 2 h 3 min 4 s gives "02:03:04", and 26 hours appears as
                // "02:00:00".
                return _ElapsedViewModel.Elapsed.ToString(@"hh\:mm\:ss");
            }
        }

        /// <summary>
        /// The explicit IProcessStatus implementation returns the raw TimeSpan, which keeps the
        /// days that the string form drops.
        /// </summary>
        TimeSpan IProcessStatus.Elapsed { get { return _ElapsedViewModel.Elapsed; } }

        public virtual string Error
        {
            get
            {
                return _ErrorViewModel.Error;
            }
        }

        public virtual bool IsBusy
        {
            get
            {
                return _IsBusyViewModel.IsBusy;
            }
        }

        /// <summary>
        /// Start Time.
        /// </summary>
        public virtual DateTime StartTime
        {
            get
            {
                return _ApplicationStartViewModel.StartTime;
            }
        }

        /// <summary>
        /// Status.
        /// </summary>
        public virtual string Status
        {
            get
            {
                return _StatusViewModel.Status;
            }
        }

        /// <summary>
        /// Up Time
        /// </summary>
        public virtual string UpTime
        {
            get
            {
                return _ApplicationUpTimeViewModel.UpTime;
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Forwards the child's property name unchanged, so this works only where child and facade
        /// names match: Elapsed, Error, IsBusy, StartTime, Status, UpTime. ErrorViewModel's
        /// IsErrorVisible is re-raised as well.
        /// </summary>
        private void Subscribed_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        private void SubscribeToEvents()
        {
            if (null != _ElapsedViewModel)
            {
                _ElapsedViewModel.PropertyChanged += Subscribed_PropertyChanged;
            }

            if (null != _ErrorViewModel)
            {
                _ErrorViewModel.PropertyChanged += Subscribed_PropertyChanged;
            }

            if (null != _StatusViewModel)
            {
                _StatusViewModel.PropertyChanged += Subscribed_PropertyChanged;
            }

            if (null != _IsBusyViewModel)
            {
                _IsBusyViewModel.PropertyChanged += Subscribed_PropertyChanged;
            }

            if (null != _ApplicationStartViewModel)
            {
                _ApplicationStartViewModel.PropertyChanged += Subscribed_PropertyChanged;
            }

            if (null != _ApplicationUpTimeViewModel)
            {
                _ApplicationUpTimeViewModel.PropertyChanged += Subscribed_PropertyChanged;
            }
        }

        /// <summary>
        /// Removes the same method group attached in SubscribeToEvents, so the children stop
        /// holding a reference back to this object through PropertyChanged.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            if (null != _ElapsedViewModel)
            {
                _ElapsedViewModel.PropertyChanged -= Subscribed_PropertyChanged;
            }

            if (null != _ErrorViewModel)
            {
                _ErrorViewModel.PropertyChanged -= Subscribed_PropertyChanged;
            }

            if (null != _StatusViewModel)
            {
                _StatusViewModel.PropertyChanged -= Subscribed_PropertyChanged;
            }

            if (null != _IsBusyViewModel)
            {
                _IsBusyViewModel.PropertyChanged -= Subscribed_PropertyChanged;
            }

            if (null != _ApplicationStartViewModel)
            {
                _ApplicationStartViewModel.PropertyChanged -= Subscribed_PropertyChanged;
            }

            if (null != _ApplicationUpTimeViewModel)
            {
                _ApplicationUpTimeViewModel.PropertyChanged -= Subscribed_PropertyChanged;
            }
        }

        #endregion Private Methods

        #region Finalizer & IDisposable impl

        /// <summary>
        /// Finalizes an instance of the <see cref="ApplicationStatusViewModelBase" /> class.
        /// </summary>
        ~ApplicationStatusViewModelBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Implements IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        ///   <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Once _Disposed is set, repeated Dispose calls and the finalizer return immediately.
            if (_Disposed)
            {
                return;
            }

            // Children are touched only when disposing is true. On the finalizer path they may
            // already have been finalized, so only the flag is set.
            if (disposing)
            {
                // Handlers go first, so anything a child raises while being disposed is no longer
                // relayed.
                UnsubscribeFromEvents();

                _ElapsedViewModel?.Dispose();

                _ErrorViewModel?.Dispose();

                _StatusViewModel?.Dispose();

                _IsBusyViewModel?.Dispose();

                _ApplicationStartViewModel?.Dispose();

                _ApplicationUpTimeViewModel?.Dispose();

            }

            _Disposed = true;
        }

        #endregion Finalizer & IDisposable impl
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.MVVM.Models;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels
{
    /// <summary>
    /// Aggregated IsBusy ViewModel for all IsBusy Updates.
    /// </summary>
    public sealed class AggregatedIsBusyViewModel : BelradorViewModelBase, IDisposable
    {
        #region Private Fields

        private bool _Disposed;
        private List<IsBusyViewModel> _IsBusyViewModels = new List<IsBusyViewModel>();

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// default constructor (DesignTime support)
        /// </summary>
        public AggregatedIsBusyViewModel()
        {
        }

        /// <summary>
        /// Aggregated IsBusy ViewModel for all IsBusy Updates.
        /// </summary>
        /// <param name="eventAggregator">Event Aggregator for Messaging (required).</param>
        /// <param name="processNames">The Process Names to monitor.</param>
        /// <param name="processGroup">The Process Group (use this or ProcessName, not both).</param>
        /// <param name="useProcessGroup"></param>
        public AggregatedIsBusyViewModel(IEventAggregator eventAggregator, IEnumerable<string> processNames, string processGroup = null, bool useProcessGroup = false) : base(eventAggregator)
        {
            // Only process names are checked; the group is passed through unchecked, even when
            // useProcessGroup is true.
            if (processNames == null || !processNames.Any())
            {
                throw new ArgumentException("processNames cannot be null or empty if using process names", nameof(processNames));
            }

            // Checks the property set by the base constructor rather than the argument itself.
            if (EventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator cannot be null", nameof(eventAggregator));
            }

            CreateIsBusyViewModels(processNames, processGroup, useProcessGroup);
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Names of the Processes that are busy.
        /// </summary>
        public IEnumerable<string> BusyProcessNames
        {
            // Lists the process name filter of each child that reports busy; with no busy child
            // the list is empty.
            get { return _IsBusyViewModels.Where(q => q.IsBusy)?.Select(q => q.ProcessNameFilter)?.ToList() ?? new List<string>(); }
        }

        /// <summary>
        /// Overall IsBusy (any specified process is busy).
        /// </summary>
        public bool IsBusy
        {
            // True as soon as any one child is busy; false when none are busy.
            get { return _IsBusyViewModels.Any(q => q.IsBusy); }
        }

        #endregion Public Properties

        #region Private Methods

        private void CreateIsBusyViewModels(IEnumerable<string> processNames, string processGroup, bool useProcessGroup)
        {
            // Builds one child per name, each filtering on its own name and sharing the same group
            // settings, so duplicate names produce duplicate children.
            processNames.ToList().ForEach(processName =>
                _IsBusyViewModels.Add(new IsBusyViewModel(EventAggregator, processName, true, processGroup, useProcessGroup)));
        }

        #endregion Private Methods

        #region Finalizer & IDisposable impl

        /// <summary>
        /// Finalizes an instance of the <see cref="AggregatedIsBusyViewModel"/> class.
        /// </summary>
        ~AggregatedIsBusyViewModel()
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
        private void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            if (disposing)
            {
                // Children are disposed only on an explicit Dispose, never from the finalizer.
                _IsBusyViewModels?.ForEach(q => q?.Dispose());
            }

            // Clear runs on the finalizer path as well, after which the list is set to null;
            // BusyProcessNames and IsBusy fail if read after disposal.
            _IsBusyViewModels.Clear();
            _IsBusyViewModels = null;

            _Disposed = true;
        }

        #endregion Finalizer & IDisposable impl
    }
}

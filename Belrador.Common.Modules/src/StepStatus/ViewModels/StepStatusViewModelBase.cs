using Belrador.Common.Modules.ApplicationStatus.ViewModels.Base;
using Belrador.Common.Modules.StepStatus.Events;
using Belrador.Common.Modules.StepStatus.Models;
using Prism.Events;
using System;
using System.Collections.ObjectModel;

namespace Belrador.Common.Modules.StepStatus.ViewModels
{
    /// <summary>
    /// Class StepStatusViewModelBase.
    /// </summary>
    /// <seealso cref="ProcessFilteredViewModelBase{StepChangedEvent, StepChangedEventArgs}" />
    public abstract class StepStatusViewModelBase : ProcessFilteredViewModelBase<StepChangedEvent, StepChangedEventArgs>, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Each column is a separate StepCollectionViewModel, one fixed to column 0 and one to
        /// column 1. They fill from StepItemsAddedEvent, while this class handles StepChangedEvent.
        /// </summary>
        private readonly StepCollectionViewModel _Column1ViewModel;
        private readonly StepCollectionViewModel _Column2ViewModel;
        private bool _ShowColumn2;

        private bool _Disposed;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StepStatusViewModelBase"/> class.
        /// </summary>
        public StepStatusViewModelBase()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepStatusViewModelBase"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        public StepStatusViewModelBase(IEventAggregator eventAggregator)
            : base(eventAggregator, ThreadOption.UIThread, false)
        {
            // The columns are built before the design-time return, so Column1 and Column2 are
            // never null.
            _Column1ViewModel = new StepCollectionViewModel(eventAggregator, 0);
            _Column2ViewModel = new StepCollectionViewModel(eventAggregator, 1);

            if (IsDesignTime) { return; }

            SubscribeToEventAggregator(ThreadOption.BackgroundThread);

            // Column 2 always starts hidden. Derived classes call EnableColumn2 to show it.
            DisableColumn2();
        }

        /// <summary>
        /// Gets a value indicating whether [show column2].
        /// </summary>
        /// <value><c>true</c> if [show column2]; otherwise, <c>false</c>.</value>
        public bool ShowColumn2
        {
            get { return _ShowColumn2; }
            private set { SetProperty(ref _ShowColumn2, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepStatusViewModelBase" /> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="processName">Name of the process.</param>
        /// <param name="useProcessName">if set to <c>true</c> [use process name].</param>
        /// <param name="processGroup">The process group.</param>
        /// <param name="useProcessGroup">if set to <c>true</c> [use process group].</param>
        public StepStatusViewModelBase(
            IEventAggregator eventAggregator,
            string processName,
            bool useProcessName,
            string processGroup = null,
            bool useProcessGroup = false)
            : base(eventAggregator, ThreadOption.UIThread, false, processName, useProcessName, processGroup, useProcessGroup)
        {
            // Each column uses the same process name and group filters as this view model, so it
            // only takes items published for that process.
            _Column1ViewModel = new StepCollectionViewModel(eventAggregator, processName, useProcessName, processGroup, useProcessGroup, 0);
            _Column2ViewModel = new StepCollectionViewModel(eventAggregator, processName, useProcessName, processGroup, useProcessGroup, 1);

            SubscribeToEventAggregator(ThreadOption.BackgroundThread);

            DisableColumn2();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Enables the column2.
        /// </summary>
        protected void EnableColumn2()
        {
            ShowColumn2 = true;
        }

        /// <summary>
        /// Disables the column2.
        /// </summary>
        protected void DisableColumn2()
        {
            ShowColumn2 = false;
        }

        /// <summary>
        /// Gets the column1.
        /// </summary>
        /// <value>The column1.</value>
        public ObservableCollection<StepItem> Column1
        {
            // This returns the child's live collection, not a copy, so bindings follow each
            // replace.
            get { return _Column1ViewModel.Collection; }
        }

        /// <summary>
        /// Gets the column2.
        /// </summary>
        /// <value>The column2.</value>
        public ObservableCollection<StepItem> Column2
        {
            get { return _Column2ViewModel.Collection; }
        }

        #endregion Methods

        #region IDisposable Implementation

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (_Disposed == false)
            {
                if (disposing)
                {
                    //dispose managed resources

                    _Column1ViewModel?.Dispose();
                    // The columns are created here and disposed here, which clears their lists.
                    _Column2ViewModel?.Dispose();
                }

                //dispose unmanaged resources

                _Disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion IDisposable Implementation
    }
}

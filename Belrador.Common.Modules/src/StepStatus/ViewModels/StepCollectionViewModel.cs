using Belrador.Common.Modules.ApplicationStatus.ViewModels.Base;
using Belrador.Common.Modules.StepStatus.Events;
using Belrador.Common.Modules.StepStatus.Models;
using Belrador.MVVM.Collections;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;

namespace Belrador.Common.Modules.StepStatus.ViewModels
{
    /// <summary>
    /// Class StepCollectionViewModel.
    /// </summary>
    /// <seealso cref="ProcessFilteredViewModelBase{StepItemsAddedEvent, StepItemsAddedEventArgs}" />
    /// <seealso cref="IDisposable" />
    public class StepCollectionViewModel : ProcessFilteredViewModelBase<StepItemsAddedEvent, StepItemsAddedEventArgs>, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// The column this list shows. Only StepItemsAddedEvent args with the same ColumnIndex
        /// replace its contents.
        /// </summary>
        private readonly int _ColumnIndex;

        private bool _Disposed;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StepCollectionViewModel"/> class. For Design Time only.
        /// </summary>
        public StepCollectionViewModel()
            : base(null)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepCollectionViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="processName">Name of the process.</param>
        /// <param name="useProcessName">if set to <c>true</c> [use process name].</param>
        /// <param name="processGroup">The process group.</param>
        /// <param name="useProcessGroup">if set to <c>true</c> [use process group].</param>
        /// <param name="columnIndex">Index of the column.</param>
        public StepCollectionViewModel(IEventAggregator eventAggregator, string processName, bool useProcessName,
            string processGroup = null, bool useProcessGroup = false, int columnIndex = 0)
            : base(eventAggregator, ThreadOption.UIThread, false, processName, useProcessName, processGroup, useProcessGroup)
        {
            // At design time the column stays 0 and there is no subscription or placeholder item.
            if (IsDesignTime) { return; }

            _ColumnIndex = columnIndex;

            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepCollectionViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="columnIndex">Index of the column.</param>
        internal StepCollectionViewModel(IEventAggregator eventAggregator, int columnIndex = 0)
            : base(eventAggregator, ThreadOption.UIThread, false)
        {
            _ColumnIndex = columnIndex;

            Initialize();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Called when [change call back].
        /// </summary>
        /// <param name="e">The e.</param>
        protected override void OnChangeCallBack(StepItemsAddedEventArgs e)
        {
            // Process name and group filters are checked first. Then a mismatched column is
            // ignored, so the two lists can share one event.
            if (GetDoesFilterMatch(e.Filter, e.ProcessGroup) == false) { return; }

            if (e.ColumnIndex != _ColumnIndex) { return; }

            try
            {
                // The list is replaced, not merged. Each item is deep-cloned, so the publisher's
                // items are never shown directly.
                Collection.Clear();

                // If e.Value is null or a clone throws, the exception is swallowed and the list
                // may be left partly filled.
                foreach (var value in e.Value) { Collection.Add(value.DeepClone()); }
            }
            catch (Exception)
            {
            }
        }

        private void Initialize()
        {
            // Column 0 starts with a single "Idle" placeholder with id "0". Column 1 starts empty.
            if (_ColumnIndex == 0) { Collection.Add(new StepItem(0, "Idle", 0)); }

            SubscribeToEventAggregator(ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// Gets the collection.
        /// </summary>
        /// <value>The collection.</value>
        public SyncBindingObservableCollection<StepItem> Collection { get; } = new SyncBindingObservableCollection<StepItem>();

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

                    Collection?.Clear();
                }

                //dispose unmanaged resources

                _Disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion IDisposable Implementation
    }
}

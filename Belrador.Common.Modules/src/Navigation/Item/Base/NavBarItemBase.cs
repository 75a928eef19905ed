/*
 * A base view model for a navigation-bar item that reads its header, index, bar and id through to
 * an INavBarItemParameters object and keeps IsVisible in line with an optional hide-behavior
 * monitor. The constructor stores the parameters and, when a monitor is present, gives it the
 * event aggregator, hooks its IsHiddenChanged event and enforces its state at once. Each later
 * change runs the same enforcement, which shows or hides the item through SetIsVisible. Derived
 * classes react to real visibility changes in OnIsVisibleChanged. Dispose unhooks and disposes the
 * monitor, then drops the aggregator and the parameters.
 */
using Belrador.Common.Modules.HideBehavior;
using Prism.Events;
using System;
using System.ComponentModel;
using Belrador.MVVM.Models.Base;
using Belrador.Common.Modules.Navigation.Enums;

namespace Belrador.Common.Modules.Navigation.Item.Base
{
    public abstract class NavBarItemBase : EventAggregatorBindableBase, INavBarItem
    {
        protected INavBarItemParameters _Parameters;

        /// <summary>
        /// Starts false and is changed only through SetIsVisible. An item without hide behavior
        /// stays hidden until a derived class calls SetIsVisible(true).
        /// </summary>
        private bool _IsVisible;
        private bool _Disposed;
        public NavBarItemBase(
                    IEventAggregator eventAggregator,
                    INavBarItemParameters parameters) : base(eventAggregator)
        {
            _Parameters = parameters;

            // This can already call the abstract OnIsVisibleChanged, and it runs before any
            // derived constructor body. An override must not rely on state that a derived
            // constructor sets.
            SubscribeToIsHiddenChanged();
        }
        public bool HasHideBehavior
        {
            get { return _Parameters.HasHideBehavior; }
        }
        public string HeaderLine1
        {
            get { return _Parameters.HeaderLine1; }
        }
        public string HeaderLine2
        {
            get { return _Parameters.HeaderLine2; }
        }
        public IHideBehaviorMonitor HideBehaviorMonitor
        {
            get { return _Parameters.HideBehaviorMonitor; }
        }
        public int Index
        {
            get { return _Parameters.Index; }
        }
        public bool IsMultiLineHeader
        {
            get { return _Parameters.IsMultiLineHeader; }
        }
        public bool IsVisible
        {
            get { return _IsVisible; }
        }
        public NavBarType NavBar
        {
            get { return _Parameters.NavBar; }
        }
        public Guid UniqueId
        {
            get { return _Parameters.UniqueId; }
        }
        /// <summary>
        /// Raises PropertyChanged for IsVisible without changing the value, so bindings read it
        /// again.
        /// </summary>
        public virtual void Refresh()
        {
            RaisePropertyChanged(nameof(IsVisible));
        }
        /// <summary>
        /// A hidden monitor overrides the request. For example, SetIsVisible(true) while IsHidden
        /// is true stores false. If _IsVisible was already false, nothing is raised and
        /// OnIsVisibleChanged is not called.
        /// </summary>
        protected virtual void SetIsVisible(bool value)
        {
            var tempIsVisible = value;

            if (HasHideBehavior && HideBehaviorMonitor.IsHidden)
            {
                tempIsVisible = false;
            }

            // SetProperty returns true only when the stored value actually changed, so
            // OnIsVisibleChanged runs once per real transition.
            if (SetProperty(ref _IsVisible, tempIsVisible, nameof(IsVisible)))
            { OnIsVisibleChanged(); }
        }
        protected abstract void OnIsVisibleChanged();
        /// <summary>
        /// An item without hide behavior is always pushed to visible here. With a monitor, the item
        /// follows IsHidden in both directions.
        /// </summary>
        private void EnforceHideBehavior()
        {
            if (!HasHideBehavior)
            {
                ShowButtonDueToHideBehavior();
                return;
            }

            if (HideBehaviorMonitor.IsHidden)
            {
                HideButtonDueToHideBehavior();
            }
            else
            {
                ShowButtonDueToHideBehavior();
            }
        }
        private void HideBehaviorMonitor_IsHiddenChanged(
                object sender,
                bool e)
        {
            EnforceHideBehavior();
        }
        private void HideBehaviorMonitor_PropertyChanged(
                object sender,
                PropertyChangedEventArgs e)
        {
            EnforceHideBehavior();
        }
        private void HideButtonDueToHideBehavior()
        {
            if (!IsVisible)
            {
                return;
            }

            SetIsVisible(false);
        }
        private void ShowButtonDueToHideBehavior()
        {
            if (IsVisible)
            {
                return;
            }

            SetIsVisible(true);
        }
        /// <summary>
        /// Only this path runs EnforceHideBehavior during construction. Items without a monitor
        /// skip it, so their IsVisible starts false.
        /// </summary>
        private void SubscribeToIsHiddenChanged()
        {
            if (!HasHideBehavior)
            {
                return;
            }

            if (HideBehaviorMonitor == null)
            {
                return;
            }

            // The monitor receives the item's aggregator before the handler is attached and before
            // IsHidden is first read.
            HideBehaviorMonitor.SetEventAggregator(EventAggregator);
            HideBehaviorMonitor.IsHiddenChanged += HideBehaviorMonitor_IsHiddenChanged;

            EnforceHideBehavior();
        }
        private void UnsubscribeFromIsHiddenChanged()
        {
            if (!HasHideBehavior)
            {
                return;
            }

            if (HideBehaviorMonitor != null)
            {
                HideBehaviorMonitor.IsHiddenChanged -= HideBehaviorMonitor_IsHiddenChanged;
            }
        }
        ~NavBarItemBase()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The _Disposed flag makes repeated calls do nothing. The finalizer path (disposing false)
        /// skips unhooking and disposing the monitor. The item disposes the monitor it got from its
        /// parameters.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed) { return; }
            if (disposing)
            {
                // Unhooking must come before _Parameters is cleared, because HasHideBehavior and
                // HideBehaviorMonitor read through _Parameters. After that point every
                // parameter-backed getter would throw NullReferenceException.
                UnsubscribeFromIsHiddenChanged();
                HideBehaviorMonitor?.Dispose();
            }

            SetEventAggregator(null);
            _Parameters = null;
            _Disposed = true;
        }
    }
}

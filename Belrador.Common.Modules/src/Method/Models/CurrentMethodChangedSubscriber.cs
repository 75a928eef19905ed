/*
 * Listens for current-method events on the shared aggregator and re-raises, as a plain .NET event,
 * only those whose filter equals its own. It subscribes in its constructor, so events published
 * before construction are not received.
 */
using Belrador.Common.Modules.Method.Events;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;

namespace Belrador.Common.Modules.Method.Models
{
    public sealed class CurrentMethodChangedSubscriber : EventAggregatorBindableBase
    {
        private readonly string _Filter;

        #region Constructor
        public CurrentMethodChangedSubscriber(IEventAggregator eventAggregator, string filter) : base(eventAggregator)
        {
            _Filter = filter;
            SubscribeToCurrentMethodChanged();
        }
        #endregion //Constructor

        public event EventHandler<string> CurrentMethodChanged;

        #region Methods
        private void OnCurrentMethodChangedCallBack(CurrentMethodChangedEventArgs e)
        {
            // Uses ordinal, case-sensitive string equality, so a null filter matches only events
            // published with a null filter.
            if (e.Filter == _Filter)
            {
                RaiseCurrentMethodChanged(e.Value);
            }
        }

        private void RaiseCurrentMethodChanged(string methodExtension)
        {
            // Passes the extension through unchanged; handlers such as MethodViewItem do their own
            // blank check and case-insensitive compare.
            CurrentMethodChanged?.Invoke(this, methodExtension);
        }

        private void SubscribeToCurrentMethodChanged()
        {
            EventAggregator?.GetEvent<CurrentMethodChangedEvent>().Subscribe(OnCurrentMethodChangedCallBack);
        }
        #endregion //Methods
    }
}

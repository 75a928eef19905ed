/*
 * Receives default-method events from the aggregator and forwards, through DefaultMethodChanged,
 * the value of each one whose filter equals its own. The subscription starts in the constructor.
 */
using Belrador.Common.Modules.Method.Events;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;

namespace Belrador.Common.Modules.Method.Models
{
    public sealed class DefaultMethodChangedSubscriber : EventAggregatorBindableBase
    {
        private readonly string _Filter;
        /// <summary>
        /// MethodViewModelBase attaches here and switches its current method to the forwarded
        /// extension.
        /// </summary>
        public event EventHandler<string> DefaultMethodChanged;

        #region Constructor
        public DefaultMethodChangedSubscriber(IEventAggregator eventAggregator, string filter) : base(eventAggregator)
        {
            _Filter = filter;
            SubscribeToDefaultMethodChanged();
        }
        #endregion //Constructor

        #region Methods
        private void OnDefaultMethodChangedCallBack(DefaultMethodChangedEventArgs e)
        {
            // Events from other filter groups are dropped; filters are compared ordinally and
            // case-sensitively.
            if (e.Filter == _Filter)
            {
                RaiseDefaultMethodChanged(e.Value);
            }
        }

        private void RaiseDefaultMethodChanged(string methodExtension)
        {
            DefaultMethodChanged?.Invoke(this, methodExtension);
        }

        private void SubscribeToDefaultMethodChanged()
        {
            EventAggregator?.GetEvent<DefaultMethodChangedEvent>().Subscribe(OnDefaultMethodChangedCallBack);
        }
        #endregion //Methods
    }
}

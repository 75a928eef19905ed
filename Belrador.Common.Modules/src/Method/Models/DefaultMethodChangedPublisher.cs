/*
 * Publishes default-method changes tagged with the filter given at construction.
 * MethodViewModelBase instances with the same filter switch their current method to the published
 * extension.
 */
using Belrador.Common.Modules.Method.Events;
using Belrador.MVVM.Models.Base;
using Prism.Events;

namespace Belrador.Common.Modules.Method.Models
{
    public sealed class DefaultMethodChangedPublisher : EventAggregatorBindableBase
    {
        private readonly string _Filter;

        #region Constructor
        public DefaultMethodChangedPublisher(IEventAggregator eventAggregator, string filter) : base(eventAggregator)
        {
            _Filter = filter;
        }
        #endregion //Constructor

        #region Methods
        public void RaiseDefaultMethodChanged(string methodExtension)
        {
            // Nothing is published when the aggregator is null.
            EventAggregator?.GetEvent<DefaultMethodChangedEvent>().Publish(new DefaultMethodChangedEventArgs(methodExtension, _Filter));
        }
        #endregion //Methods
    }
}

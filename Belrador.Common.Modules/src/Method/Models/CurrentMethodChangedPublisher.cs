/*
 * Publishes current-method changes on the shared aggregator and tags each one with the filter
 * fixed at construction, so only subscribers with an equal filter act on it.
 */
using Belrador.Common.Modules.Method.Events;
using Belrador.MVVM.Models.Base;
using Prism.Events;

namespace Belrador.Common.Modules.Method.Models
{
    public sealed class CurrentMethodChangedPublisher : EventAggregatorBindableBase
    {
        private readonly string _Filter;

        #region Constructor
        public CurrentMethodChangedPublisher(IEventAggregator eventAggregator, string filter) : base(eventAggregator)
        {
            _Filter = filter;
        }
        #endregion //Constructor

        #region Methods
        public void RaiseCurrentMethodChanged(string methodExtension)
        {
            // The null-conditional skips publishing when no aggregator is set.
            EventAggregator?.GetEvent<CurrentMethodChangedEvent>().Publish(new CurrentMethodChangedEventArgs(methodExtension, _Filter));
        }
        #endregion //Methods
    }
}

/*
 * Holds a Prism event aggregator, set only by the constructor, for subclasses to reach.
 */
using Prism.Events;

namespace Belrador.MVVM.Models.Base
{
    public abstract class EventAggregatorBase
    {
        public EventAggregatorBase(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
        }

        protected IEventAggregator EventAggregator { get; private set; }
    }
}

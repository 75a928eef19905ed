/*
 * Gives bindable subclasses a Prism event aggregator, either from the constructor or later from
 * SetEventAggregator. The parameterless constructor leaves it null, which makes the publish and
 * subscribe bases skip their calls.
 */
using Prism.Events;
using Prism.Mvvm;

namespace Belrador.MVVM.Models.Base
{
    public abstract class EventAggregatorBindableBase : BindableBase
    {
        public EventAggregatorBindableBase()
        { }

        public EventAggregatorBindableBase(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
        }

        protected IEventAggregator EventAggregator { get; private set; }

        protected void SetEventAggregator(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
        }
    }
}

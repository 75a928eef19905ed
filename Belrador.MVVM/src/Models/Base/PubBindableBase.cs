/*
 * Publishes a PropertyChangedEvent naming the changed property through the aggregator; the name
 * defaults to the calling member, and nothing is sent while the aggregator is null.
 * SubBindableBase subscribes to this same event.
 */
using Prism.Events;
using Belrador.MVVM.Events;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Belrador.MVVM.Models.Base
{
    [DebuggerStepThrough]
    public abstract class PubBindableBase : EventAggregatorBindableBase
    {
        public PubBindableBase(IEventAggregator eventAggregator)
            :
            base(eventAggregator)
        { }

        protected void RaiseOnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (EventAggregator != null)
            {
                EventAggregator
                    .GetEvent<PropertyChangedEvent>()
                    .Publish(new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

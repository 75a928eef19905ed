/*
 * Publishes caller-built arguments on the Prism event TEvent through the aggregator, dropping them
 * when no aggregator is set; GenericPubBindableBase builds its value-carrying publishing on top of
 * this base.
 */
using System;
using Prism.Events;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Belrador.MVVM.Models.Base
{
    [DebuggerStepThrough]
    public abstract class PubBindableBase<TEvent, TEventArgs> : EventAggregatorBindableBase
        where TEvent : PubSubEvent<TEventArgs>, new()
        where TEventArgs : EventArgs, new()
    {
        public PubBindableBase(IEventAggregator eventAggregator) : base(eventAggregator)
        { }

        protected void RaiseEvent(TEventArgs args)
        {
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<TEvent>().Publish(args);
            }
        }
    }
}

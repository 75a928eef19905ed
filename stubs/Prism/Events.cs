// Stand-in for the Prism library (Prism.Events), which the package registry does not serve.
// Only the members this project calls: subscriptions are kept and called on Publish, on the
// thread the ThreadOption asks for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
        /// <summary>The context of the thread that created the aggregator, for UIThread subscribers.</summary>
        internal SynchronizationContext SynchronizationContext { get; set; }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        private sealed class Subscription
        {
            public SubscriptionToken Token;
            public Action<TPayload> Action;
            public ThreadOption ThreadOption;
        }

        /// <summary>
        /// Subscribers are held by strong references until they unsubscribe, whereas Prism by
        /// default holds them weakly and drops collected ones.
        /// </summary>
        private readonly List<Subscription> _Subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var subscription = new Subscription { Token = new SubscriptionToken(), Action = action, ThreadOption = threadOption };
            lock (_Subscriptions) _Subscriptions.Add(subscription);
            return subscription.Token;
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_Subscriptions) _Subscriptions.RemoveAll(s => s.Token == token);
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            // Every subscription with this delegate is removed here, whereas Prism removes only
            // the first match.
            lock (_Subscriptions) _Subscriptions.RemoveAll(s => s.Action == subscriber);
        }

        public void Publish(TPayload payload)
        {
            Subscription[] subscriptions;
            lock (_Subscriptions) subscriptions = _Subscriptions.ToArray();
            foreach (var subscription in subscriptions)
            {
                var action = subscription.Action;
                switch (subscription.ThreadOption)
                {
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action(payload));
                        break;
                    // With no captured context, a UIThread subscriber runs on the publisher's
                    // thread here; Prism instead throws when such a subscription is made.
                    case ThreadOption.UIThread when SynchronizationContext != null:
                        SynchronizationContext.Post(_ => action(payload), null);
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _Events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _SynchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_Events)
            {
                if (!_Events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = _SynchronizationContext };
                    _Events.Add(typeof(TEventType), existing);
                }
                return (TEventType)existing;
            }
        }
    }
}

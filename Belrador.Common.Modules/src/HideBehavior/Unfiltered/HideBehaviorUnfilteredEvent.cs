/*
 * Prism pub/sub event type that carries unfiltered hide-behavior values from publishers to
 * subscribers.
 */
using Prism.Events;


namespace Belrador.Common.Modules.HideBehavior.Unfiltered
{
	public sealed class HideBehaviorUnfilteredEvent<TValue> : PubSubEvent<HideBehaviorUnfilteredEventArgs<TValue>>
	{
	}
}

/*
 * Prism pub/sub event type that carries filtered hide-behavior values from publishers to
 * subscribers.
 */
using Prism.Events;


namespace Belrador.Common.Modules.HideBehavior.Filtered
{
	public sealed class HideBehaviorFilteredEvent<TValue, TFilter> : PubSubEvent<HideBehaviorFilteredEventArgs<TValue, TFilter>>
	{
	}
}

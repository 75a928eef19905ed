/*
 * Builds the subscriber a parameter object asks for. Only the id name, plus the filter for
 * filtered parameters, is passed on, so the subscriber never sees the ids or the match behavior.
 */
using Prism.Events;

using Belrador.Common.Modules.HideBehavior.Filtered;
using Belrador.Common.Modules.HideBehavior.Unfiltered;


namespace Belrador.Common.Modules.HideBehavior
{
	internal static class IHideBehaviorSubscriberFactory
	{
		internal static IHideBehaviorSubscriber<TValue> CreateFiltered<TValue, TFilter>(IEventAggregator eventAggregator, IHideBehaviorFilteredParameters<TValue, TFilter> parameters)
		{
			return new HideBehaviorFilteredSubscriber<TValue, TFilter>(eventAggregator, parameters.IdName , parameters.IdFilter);
		}

		internal static IHideBehaviorSubscriber<TValue> CreateUnfiltered<TValue>(IEventAggregator eventAggregator, IHideBehaviorParameters<TValue> parameters)
		{
			return new HideBehaviorUnfilteredSubscriber<TValue>(eventAggregator, parameters.IdName);
		}
	}
}

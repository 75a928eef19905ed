/*
 * Hide-behavior parameters that add a filter to the id list, so the subscriber they create accepts
 * only values published with an equal filter.
 */
using System.Collections.Generic;
using Prism.Events;

using Belrador.Common.Modules.HideBehavior.Base;


namespace Belrador.Common.Modules.HideBehavior.Filtered
{
	public sealed class HideBehaviorFilteredParameters<TId, TFilter> : HideBehaviorParametersBase<TId>, IHideBehaviorFilteredParameters<TId, TFilter>
	{
		public HideBehaviorFilteredParameters(IEnumerable<TId> ids, IdMatchBehavior idMatchBehavior, string idName, TFilter idFilter)
			: base(HideBehaviorType.Filtered, ids, idMatchBehavior, idName)
		{
			// Set the ID Filter
			this.IdFilter = idFilter;
		}

		/// <summary>
		/// The base constructor wraps the single id in a one-item read-only list and, unlike the
		/// list constructor, does no null-or-empty check.
		/// </summary>
		public HideBehaviorFilteredParameters(TId id, IdMatchBehavior idMatchBehavior, string idName, TFilter idFilter) : base(HideBehaviorType.Filtered, id, idMatchBehavior, idName)
		{
			// Set the ID Filter
			this.IdFilter = idFilter;
		}

		public TFilter IdFilter { get; private set; }

		/// <summary>
		/// Passes itself to the factory, which reads IdName and IdFilter to build a
		/// HideBehaviorFilteredSubscriber on the given aggregator.
		/// </summary>
		public override IHideBehaviorSubscriber<TId> CreateSubscriber(IEventAggregator eventAggregator)
		{
			return IHideBehaviorSubscriberFactory.CreateFiltered<TId, TFilter>(eventAggregator, this);
		}
	}
}

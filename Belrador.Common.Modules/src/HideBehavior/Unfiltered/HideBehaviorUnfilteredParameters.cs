/*
 * Hide-behavior parameters without a filter. The subscriber they create accepts every unfiltered
 * event whose property name equals IdName.
 */
using System.Collections.Generic;
using Prism.Events;

using Belrador.Common.Modules.HideBehavior.Base;


namespace Belrador.Common.Modules.HideBehavior.Unfiltered
{
	public class HideBehaviorUnfilteredParameters<TId> : HideBehaviorParametersBase<TId>, IHideBehaviorParameters<TId>
	{
		public HideBehaviorUnfilteredParameters(IEnumerable<TId> ids, IdMatchBehavior idMatchBehavior, string idName)
			: base(HideBehaviorType.Unfiltered, ids, idMatchBehavior, idName)
		{

		}

		public HideBehaviorUnfilteredParameters(TId id, IdMatchBehavior idMatchBehavior, string idName) : base(HideBehaviorType.Unfiltered, id, idMatchBehavior, idName) { }

		/// <summary>
		/// Passes itself to the factory so that the subscriber is bound to this IdName on the given
		/// aggregator.
		/// </summary>
		public override IHideBehaviorSubscriber<TId> CreateSubscriber(IEventAggregator eventAggregator)
		{
			return IHideBehaviorSubscriberFactory.CreateUnfiltered<TId>(eventAggregator, this);
		}
	}
}

/*
 * Describes which identifier a hide behavior watches, whether its value is filtered and how it is
 * matched against Ids, and creates the subscriber that listens for it; the filtered variant adds
 * the filter value.
 */
using System.Collections.Generic;
using Prism.Events;

namespace Belrador.Common.Modules.HideBehavior
{
    public interface IHideBehaviorParameters<TId>
    {
        HideBehaviorType HideBehaviorType { get; }

        IdMatchBehavior IdMatchBehavior { get; }

        string IdName { get; }

        IEnumerable<TId> Ids { get; }

        IHideBehaviorSubscriber<TId> CreateSubscriber(IEventAggregator eventAggregator);
    }

    public interface IHideBehaviorFilteredParameters<TId, TFilter> : IHideBehaviorParameters<TId>
    {
        TFilter IdFilter { get; }
    }
}

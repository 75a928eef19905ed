/*
 * Picks the parameter type from the overload: calls without a filter build unfiltered parameters
 * and calls with a filter build filtered ones. Each parameter object later creates its matching
 * subscriber.
 */
using System.Collections.Generic;


namespace Belrador.Common.Modules.HideBehavior
{
	internal static class IHideBehaviorParametersFactory
	{
		/// <summary>
		/// The single id is wrapped in a one-item read-only list and sent to the list constructor,
		/// so it passes the base null-or-empty check.
		/// </summary>
		internal static IHideBehaviorParameters<TId> Create<TId>(TId id, IdMatchBehavior idMatchBehavior, string propertyName)
		{
			return new Unfiltered.HideBehaviorUnfilteredParameters<TId>(ids: new List<TId>() { id }.AsReadOnly(), idMatchBehavior:idMatchBehavior, idName: propertyName);
		}

		internal static IHideBehaviorParameters<TId> Create<TId>(IEnumerable<TId> ids, IdMatchBehavior idMatchBehavior, string propertyName)
		{
			return new Unfiltered.HideBehaviorUnfilteredParameters<TId>(ids: ids, idMatchBehavior:idMatchBehavior, idName: propertyName);
		}

		internal static IHideBehaviorParameters<TId> Create<TId,TFilter>(TId id, IdMatchBehavior idMatchBehavior, string propertyName, TFilter idFilter)
		{
			return new Filtered.HideBehaviorFilteredParameters<TId, TFilter>(ids: new List<TId>() { id }.AsReadOnly() , idMatchBehavior: idMatchBehavior , idName: propertyName , idFilter: idFilter);
		}

		/// <summary>
		/// ids must be non-null and non-empty, or the base constructor throws ArgumentException.
		/// The sequence is stored as given.
		/// </summary>
		internal static IHideBehaviorParameters<TId> Create<TId, TFilter>(IEnumerable<TId> ids, IdMatchBehavior idMatchBehavior, string propertyName, TFilter idFilter)
		{
			return new Filtered.HideBehaviorFilteredParameters<TId, TFilter>(ids: ids , idMatchBehavior: idMatchBehavior, idName: propertyName, idFilter: idFilter);
		}
	}
}

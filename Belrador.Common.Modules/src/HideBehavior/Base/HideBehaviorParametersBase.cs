using System;
using System.Collections.Generic;
using System.Linq;

using Prism.Mvvm;
using Prism.Events;


namespace Belrador.Common.Modules.HideBehavior.Base
{
	/// <summary>
	/// Holds the ids, the match rule and the identifier name shared by filtered and unfiltered
	/// monitors.
	/// </summary>
	public abstract class HideBehaviorParametersBase<TId> : BindableBase, IHideBehaviorParameters<TId>
	{
		public HideBehaviorParametersBase(HideBehaviorType hideBehaviorType, IEnumerable<TId> ids, IdMatchBehavior idMatchBehavior, string idName)
		{
			// Check for ids
			if (ids is null || !ids.Any()) { throw new ArgumentException(message: "ids cannot be null or empty", paramName: nameof(ids)); }

			// Set the Behavior Type
			this.HideBehaviorType = hideBehaviorType;

			// Set the IDs
			this.Ids = ids;

			// Set the ID Behavior
			this.IdMatchBehavior = idMatchBehavior;

			// Set the Id Name
			this.IdName = idName;
		}

		public HideBehaviorParametersBase(HideBehaviorType hideBehaviorType, TId id, IdMatchBehavior idMatchBehavior, string idName)
		{
			// Set the Behavior Type
			this.HideBehaviorType = hideBehaviorType;

			// Set the IDs
			this.Ids = new List<TId>() { id }.AsReadOnly();

			// Set the ID Behavior
			this.IdMatchBehavior = idMatchBehavior;

			// Set the Id Name
			this.IdName = idName;
		}


		#region IHIDEBEHAVIORPARAMETERS

		public HideBehaviorType HideBehaviorType { get; private set; }
		public IdMatchBehavior IdMatchBehavior { get; private set; }
		public string IdName { get; private set; }

		/// <summary>
		/// The list is stored as given, not copied, so later changes to it by the caller affect
		/// matching.
		/// </summary>
		public IEnumerable<TId> Ids { get; private set; }

		public abstract IHideBehaviorSubscriber<TId> CreateSubscriber(IEventAggregator eventAggregator);

		#endregion
	}
}

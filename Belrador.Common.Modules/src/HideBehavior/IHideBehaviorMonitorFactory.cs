using System.Collections.Generic;


namespace Belrador.Common.Modules.HideBehavior
{
	/// <summary>
	/// Monitors created here have no event aggregator and stay inert until one is set.
	/// </summary>
	public static class IHideBehaviorMonitorFactory
	{
		public static IHideBehaviorMonitor CreateSingleValueMonitor<TId>(TId id, IdMatchBehavior idMatchBehavior, string propertyName)
		{
			// Create the parameters
			IHideBehaviorParameters<TId> parameters = IHideBehaviorParametersFactory.Create<TId>(id, idMatchBehavior, propertyName);

			// Create the Hide Id Monitor
			IHideBehaviorMonitor hideBehaviorMonitor = new HideBehaviorMonitor<TId>(parameters);

			// Return the Hide Behavior Monitor
			return hideBehaviorMonitor;
		}

		/// <summary>
		/// The aggregate is itself a monitor, so aggregates can be nested.
		/// </summary>
		public static IHideBehaviorMonitor CreateAggregateHideBehaviorMonitor(string name, AggregateHideBehavior aggregateHideBehavior, IEnumerable<IHideBehaviorMonitor> hideBehaviorMonitors)
		{
			// Create the aggregate hide behavior monitor
			return IAggregateHideBehaviorMonitorFactory.Create(name ,aggregateHideBehavior , hideBehaviorMonitors);
		}

		public static IHideBehaviorMonitor CreateMultiValueMonitor<TId>(IEnumerable<TId> ids, IdMatchBehavior idMatchBehavior, string propertyName)
		{
			// Create the parameters
			IHideBehaviorParameters<TId> parameters = IHideBehaviorParametersFactory.Create<TId>(ids, idMatchBehavior, propertyName);

			// Create the Hide Id Monitor
			IHideBehaviorMonitor hideBehaviorMonitor = new HideBehaviorMonitor<TId>(parameters);

			// Return the Hide Behavior Monitor
			return hideBehaviorMonitor;
		}

		public static IHideBehaviorMonitor CreateSingleValueMonitor<TId, TFilter>(TId id, IdMatchBehavior idMatchBehavior, string propertyName, TFilter filter)
		{
			// Create the parameters
			IHideBehaviorParameters<TId> parameters = IHideBehaviorParametersFactory.Create(id, idMatchBehavior, propertyName, filter);

			// Create the Hide Id Monitor
			IHideBehaviorMonitor hideBehaviorMonitor = new HideBehaviorMonitor<TId>(parameters);

			// Return the Hide Behavior Monitor
			return hideBehaviorMonitor;
		}

		/// <summary>
		/// The filter type is inferred from the argument, so it must match the type publishers use,
		/// or the events never meet.
		/// </summary>
		public static IHideBehaviorMonitor CreateMultiValueMonitor<TId, TFilter>(IEnumerable<TId> ids, IdMatchBehavior idMatchBehavior, string propertyName, TFilter filter)
		{
			// Create the parameters
			IHideBehaviorParameters<TId> parameters = IHideBehaviorParametersFactory.Create(ids, idMatchBehavior, propertyName, filter);

			// Create the Hide Id Monitor
			IHideBehaviorMonitor hideBehaviorMonitor = new HideBehaviorMonitor<TId>(parameters);

			// Return the Hide Behavior Monitor
			return hideBehaviorMonitor;
		}
	}
}

/*
 * Static entry points that build AggregateHideBehaviorMonitor instances behind the
 * IAggregateHideBehaviorMonitor interface.
 */
using System.Collections.Generic;


namespace Belrador.Common.Modules.HideBehavior
{
	public static class IAggregateHideBehaviorMonitorFactory
	{
		/// <summary>
		/// Starts with no monitors and default(AggregateHideBehavior). Monitors and the behavior
		/// are supplied later through AddHideBehaviorMonitor and SetAggregateHideBehavior.
		/// </summary>
		public static IAggregateHideBehaviorMonitor Create(string name)
		{
			return new AggregateHideBehaviorMonitor(name);
		}

		/// <summary>
		/// Subscribes to each given monitor's IsHiddenChanged but does not compute IsHidden until a
		/// monitor raises a change or a setter method runs.
		/// </summary>
		public static IAggregateHideBehaviorMonitor Create(string name, AggregateHideBehavior aggregateHideBehavior, IEnumerable<IHideBehaviorMonitor> hideBehaviorMonitors)
		{
			return new AggregateHideBehaviorMonitor(name: name, aggregateHideBehavior: aggregateHideBehavior, hideBehaviorMonitors: hideBehaviorMonitors);
		}

		public static IAggregateHideBehaviorMonitor Create(string name, AggregateHideBehavior aggregateHideBehavior)
		{
			return new AggregateHideBehaviorMonitor(name: name, aggregateHideBehavior: aggregateHideBehavior);
		}
	}
}

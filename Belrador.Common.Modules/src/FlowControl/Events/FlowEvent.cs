/*
 * Prism event carrying a FlowChanged wrapper around FlowData; FlowController publishes it and
 * FlowRateViewModelBase subscribes to mirror the values.
 */
using Prism.Events;
using System;

namespace Belrador.Common.Modules.FlowControl.Events
{
	public class FlowEvent : PubSubEvent<FlowChanged>
	{
		public FlowEvent()
		{
		}
	}

	public class FlowChanged : EventArgs
	{
		public FlowChanged()
		{
		}

		public FlowChanged(FlowData data)
		{
			Data = data;
		}

		public FlowData Data
		{
			get;
			private set;
		}
	}
}

/*
 * Prism event and its bool payload, which FlowController publishes with the value true from Clear
 * and ResetFlow to tell subscribers to clear the flow-rate display.
 */
using Belrador.MVVM.Events;
using Prism.Events;

namespace Belrador.Common.Modules.FlowControl.Events
{
	public class ClearFlowRateDisplayEvent : PubSubEvent<ClearFlowRateDisplayEventArgs>
	{
		public ClearFlowRateDisplayEvent()
		{
		}
	}

	public class ClearFlowRateDisplayEventArgs : GenericChangedEventArgs<bool>
	{
		public ClearFlowRateDisplayEventArgs()
		{
		}

		public ClearFlowRateDisplayEventArgs(bool value, string propertyName = null, object sender = null) : base(value, propertyName, sender)
		{
		}
	}
}

/*
 * Event arguments for the filtered hide-behavior event, pairing a value with a filter, plus an
 * optional property name and sender.
 */
using Belrador.MVVM.Events;


namespace Belrador.Common.Modules.HideBehavior.Filtered
{
	public class HideBehaviorFilteredEventArgs<TValue, TFilter>: GenericChangedEventArgs<TValue, TFilter>
	{
		public HideBehaviorFilteredEventArgs() : base() { }

		public HideBehaviorFilteredEventArgs(TValue value, TFilter filter, string propertyName = null, object sender = null) : base(value, filter, propertyName, sender) { }
	}
}

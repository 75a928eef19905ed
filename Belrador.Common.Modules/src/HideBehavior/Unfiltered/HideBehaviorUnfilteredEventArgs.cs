/*
 * Event arguments for the unfiltered hide-behavior event: a value, an optional property name that
 * subscribers treat as the id name, and a sender.
 */
using Belrador.MVVM.Events;


namespace Belrador.Common.Modules.HideBehavior.Unfiltered
{
	public class HideBehaviorUnfilteredEventArgs<TValue>: GenericChangedEventArgs<TValue>
	{
		public HideBehaviorUnfilteredEventArgs() : base() { }

		public HideBehaviorUnfilteredEventArgs(TValue value, string propertyName = null, object sender = null) : base(value, propertyName, sender) { }
	}
}

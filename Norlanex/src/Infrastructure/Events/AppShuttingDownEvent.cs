/*
 * Defines a Prism pub/sub event whose args carry an untyped object value and a string Filter,
 * which the args store themselves rather than passing to the base class.
 */
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
	public class AppShuttingDownEvent : PubSubEvent<AppShuttingDownEventArgs> {
		public AppShuttingDownEvent() {
		}
	}

	public class AppShuttingDownEventArgs : Belrador.MVVM.Events.GenericChangedEventArgs<object> {
		public AppShuttingDownEventArgs() {
		}

		public AppShuttingDownEventArgs(object value, string filter, string propertyName = null, object sender = null)
			: base(value, propertyName, sender) {
			Filter = filter;
		}

		public string Filter { get; private set; }
	}
}

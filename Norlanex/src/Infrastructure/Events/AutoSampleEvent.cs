/*
 * Defines a Prism pub/sub event whose args carry an AutoSampleAction value and a string Filter.
 * Value, property name and sender go to the base class, and the filter is kept locally.
 */
using Norlanex.Infrastructure.Enums;
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
	public class AutoSampleEvent : PubSubEvent<AutoSampleEventArgs> {
		public AutoSampleEvent() {
		}
	}

	public class AutoSampleEventArgs : Belrador.MVVM.Events.GenericChangedEventArgs<AutoSampleAction> {
		public AutoSampleEventArgs() {
		}

		public AutoSampleEventArgs(AutoSampleAction value, string filter, string propertyName = null, object sender = null)
			: base(value, propertyName, sender) {
			Filter = filter;
		}

		public string Filter { get; private set; }
	}
}

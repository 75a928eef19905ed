/*
 * Defines a Prism pub/sub event whose args carry an isSaving flag as the base value. A string
 * Filter is stored on the args themselves rather than passed to the base class.
 */
using Belrador.MVVM.Events;
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    public class FileSavingEvent : PubSubEvent<FileSavingEventArgs> {
        public FileSavingEvent() {
        }
    }

    public class FileSavingEventArgs : GenericChangedEventArgs<bool> {
        public FileSavingEventArgs() {
        }

        public FileSavingEventArgs(bool isSaving, string filter, string propertyName = null, object sender = null)
            : base(isSaving, propertyName, sender) {
            Filter = filter;
        }

        public string Filter { get; private set; }
    }
}

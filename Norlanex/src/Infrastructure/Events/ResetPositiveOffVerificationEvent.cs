using Belrador.MVVM.Events;
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    /// <summary>
    /// Prism event asking a channel's positive-off verification to start over; the filter is the channel's display name.
    /// </summary>
    public class ResetPositiveOffVerificationEvent : PubSubEvent<ResetPositiveOffVerificationEventArgs> {
    }

    public class ResetPositiveOffVerificationEventArgs : GenericChangedEventArgs<bool, string> {
        public ResetPositiveOffVerificationEventArgs() {
        }

        public ResetPositiveOffVerificationEventArgs(bool value, string filter, string propertyName = null, object sender = null)
            : base(value, filter, propertyName, sender) {
        }
    }
}

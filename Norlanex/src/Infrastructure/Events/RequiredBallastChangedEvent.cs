using Belrador.MVVM.Events;
using BelradorFP.Enums;
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    /// <summary>
    /// Prism event carrying the ballast a channel's flow rate needs; the filter is the channel id.
    /// </summary>
    public class RequiredBallastChangedEvent : PubSubEvent<RequiredBallastChangedEventArgs> {
    }

    public class RequiredBallastChangedEventArgs : GenericChangedEventArgs<BallastTypes, byte> {
        public RequiredBallastChangedEventArgs() {
        }

        public RequiredBallastChangedEventArgs(BallastTypes value, byte filter, string propertyName = null, object sender = null)
            : base(value, filter, propertyName, sender) {
        }
    }
}

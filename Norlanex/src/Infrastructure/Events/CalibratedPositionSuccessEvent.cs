/*
 * Defines a Prism pub/sub event whose args carry a bool result and a byte filter. Both go to the
 * two-parameter base args class, so this class stores nothing itself.
 */
using Belrador.MVVM.Events;
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    public class CalibratedPositionSuccessEvent : PubSubEvent<CalibratedPositionSuccessEventArgs> {
    }

    public class CalibratedPositionSuccessEventArgs : GenericChangedEventArgs<bool, byte> {
        public CalibratedPositionSuccessEventArgs() {
        }

        public CalibratedPositionSuccessEventArgs(bool value, byte filter, string propertyName = null, object sender = null)
            : base(value, filter, propertyName, sender) {
        }
    }
}

/*
 * Defines a Prism pub/sub event whose args carry a DateTime value, passed with an optional
 * property name and sender to the base args class. These args have no filter.
 */
using System;
using Belrador.MVVM.Events;
using Prism.Events;

namespace Norlanex.Infrastructure.Events {
    public class FPPowerResetEvent : PubSubEvent<FPPowerResetEventArgs> {
    }

    public class FPPowerResetEventArgs : GenericChangedEventArgs<DateTime> {
        public FPPowerResetEventArgs() {
        }

        public FPPowerResetEventArgs(DateTime value, string propertyName = null, object sender = null)
            : base(value, propertyName, sender) {
        }
    }
}

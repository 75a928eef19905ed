/*
 * Declares a Prism pub/sub event whose payload pairs a string value with a string filter. It has
 * the same shape as the current-method event but travels on its own separate channel.
 */
using Belrador.MVVM.Events;
using Prism.Events;
using System.Runtime.CompilerServices;

namespace Belrador.Common.Modules.Method.Events
{
    public class DefaultMethodChangedEvent : PubSubEvent<DefaultMethodChangedEventArgs> { }

    public class DefaultMethodChangedEventArgs : GenericChangedEventArgs<string, string>
    {
        #region Constructor
        public DefaultMethodChangedEventArgs()
        {
        }

        public DefaultMethodChangedEventArgs(string value, string filter, [CallerMemberName] string propertyName = null, object sender = null) : base(value, filter, propertyName, sender)
        {
        }
        #endregion //Constructor
    }
}

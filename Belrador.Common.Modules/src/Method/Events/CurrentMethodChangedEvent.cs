/*
 * Declares a Prism pub/sub event that carries a string value and a string filter, so subscribers
 * can ignore changes raised for another filter group.
 */
using Belrador.MVVM.Events;
using Prism.Events;
using System.Runtime.CompilerServices;

namespace Belrador.Common.Modules.Method.Events
{
    public class CurrentMethodChangedEvent : PubSubEvent<CurrentMethodChangedEventArgs>
    {
    }

    public class CurrentMethodChangedEventArgs : GenericChangedEventArgs<string, string>
    {
        #region Constructor
        public CurrentMethodChangedEventArgs()
        {
        }

        /// <summary>
        /// When the caller omits propertyName, CallerMemberName fills it with the name of the
        /// calling member.
        /// </summary>
        public CurrentMethodChangedEventArgs(string value, string filter, [CallerMemberName] string propertyName = null, object sender = null) : base(value, filter, propertyName, sender)
        {
        }
        #endregion //Constructor
    }
}

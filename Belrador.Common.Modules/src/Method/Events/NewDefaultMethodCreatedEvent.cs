/*
 * Declares a Prism pub/sub event whose payload wraps one object value with an optional property
 * name and carries no filter. Unlike the filtered method events, propertyName is not filled in
 * automatically.
 */
using Belrador.MVVM.Events;
using Prism.Events;

namespace Belrador.Common.Modules.Method.Events
{
    public class NewDefaultMethodCreatedEvent : PubSubEvent<NewDefaultMethodCreatedEventArgs>
    {
    }

    public class NewDefaultMethodCreatedEventArgs : GenericChangedEventArgs<object>
    {
        #region Constructor
        public NewDefaultMethodCreatedEventArgs()
        {
        }

        public NewDefaultMethodCreatedEventArgs(object methodType, string propertyName = null) : base(methodType, propertyName)
        {
        }
        #endregion //Constructor
    }
}

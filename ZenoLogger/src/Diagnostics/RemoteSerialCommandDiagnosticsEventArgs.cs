/*
 * Payload for the diagnostics event. Both constructors only forward to GenericChangedEventArgs,
 * with the changed value typed as object and the property name and sender optional.
 */
using Prism.Events;
using Prism.Mvvm;
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using Belrador.MVVM.Events;
using Belrador.MVVM.Models.Base;
using Belrador.MVVM.ViewModels.Base;


namespace ZenoLogger.Diagnostics
{
    public class RemoteSerialCommandDiagnosticsEventArgs : GenericChangedEventArgs<object>
    {
        public RemoteSerialCommandDiagnosticsEventArgs()
            : base()
        {

        }

        public RemoteSerialCommandDiagnosticsEventArgs(object value, string propertyName = null, object sender = null)
            : base(value, propertyName, sender)
        {

        }
    }
}

/*
 * Prism pub/sub event channel over which diagnostics changes are broadcast, with
 * RemoteSerialCommandDiagnosticsEventArgs as its payload.
 */
using Prism.Events;
using Prism.Mvvm;
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using Belrador.MVVM.Events;
using Belrador.MVVM.Models.Base;
using Belrador.MVVM.ViewModels.Base;
using ZenoLogger.Enums;

namespace ZenoLogger.Diagnostics
{
    public class RemoteSerialCommandDiagnosticsEvent : PubSubEvent<RemoteSerialCommandDiagnosticsEventArgs>
    {

    }
}

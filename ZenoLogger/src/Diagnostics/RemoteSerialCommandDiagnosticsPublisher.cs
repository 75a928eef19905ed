/*
 * Publisher for the diagnostics data model. The constructor turns on rebroadcasting of property
 * changes before the owner calls StartPublishing with the instance to watch.
 */
using Belrador.MVVM.Models.Base;
using Prism.Events;

namespace ZenoLogger.Diagnostics
{
    public sealed class RemoteSerialCommandDiagnosticsPublisher : DataModelPublisher<RemoteSerialCommandDiagnosticsData, RemoteSerialCommandDiagnosticsEvent, RemoteSerialCommandDiagnosticsEventArgs, object>
    {
        public RemoteSerialCommandDiagnosticsPublisher(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            EnableOnPropertyChangedRebroadcast();
        }
    }
}

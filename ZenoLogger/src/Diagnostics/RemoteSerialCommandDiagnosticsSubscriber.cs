using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using ZenoLogger.Enums;

namespace ZenoLogger.Diagnostics
{
    /// <summary>
    /// Class to subscribe to the RemoteSerialCommandDiagnosticsData DataModelPublisher
    /// </summary>
    public sealed class RemoteSerialCommandDiagnosticsSubscriber
        : DataModelSubscriber<RemoteSerialCommandDiagnosticsData, RemoteSerialCommandDiagnosticsEvent, RemoteSerialCommandDiagnosticsEventArgs, object>,
            IRemoteSerialCommandDiagnostics
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor that takes no event aggregator.
        /// </summary>
        public RemoteSerialCommandDiagnosticsSubscriber()
            : base()
        {
        }

        /// <summary>
        /// The true argument is passed to the DataModelSubscriber base along with the aggregator.
        /// </summary>
        public RemoteSerialCommandDiagnosticsSubscriber(IEventAggregator eventAggregator)
            : base(eventAggregator, true)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The command received by the controller
        /// </summary>
        public ZenoLoggerCommand Command { get { return DataModel.Command; } }

        /// <summary>
        /// Error message for output string
        /// </summary>
        public string ErrorMessage { get { return DataModel.ErrorMessage; } }

        /// <summary>
        /// Status message for communication
        /// </summary>
        public string StatusMessage { get { return DataModel.StatusMessage; } }

        /// <summary>
        /// Printable for the input hex string
        /// </summary>
        public string InputHexString { get { return DataModel.InputHexString; } }

        /// <summary>
        /// Printable for the input string
        /// </summary>
        public string InputString { get { return DataModel.InputString; } }

        /// <summary>
        /// Printable for the output hex string
        /// </summary>
        public string OutputHexString { get { return DataModel.OutputHexString; } }

        /// <summary>
        /// Printable for the output string
        /// </summary>
        public string OutputString { get { return DataModel.OutputString; } }

        /// <summary>
        /// The received check sum value
        /// </summary>
        public int ReceivedCheckSum { get { return DataModel.ReceivedCheckSum; } }

        /// <summary>
        /// The value used to verify the received check sum value
        /// </summary>
        public int VerifyCheckSum { get { return DataModel.VerifyCheckSum; } }

        #endregion Properties
    }
}

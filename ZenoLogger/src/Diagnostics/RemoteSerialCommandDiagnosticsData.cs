/*
 * Bindable store for the latest serial exchange diagnostics. Each setter goes through SetProperty,
 * which raises PropertyChanged only when the value actually changes. The publisher that
 * ZenoLoggerCommunication and DataLoggerStopSampleHelper attach to an instance rebroadcasts those
 * changes through the event aggregator.
 */
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using Prism.Mvvm;
using ZenoLogger.Enums;

namespace ZenoLogger.Diagnostics
{
    public sealed class RemoteSerialCommandDiagnosticsData : BindableBase, IRemoteSerialCommandDiagnostics, IFileModel<RemoteSerialCommandDiagnosticsData>, IShallowCloneable<RemoteSerialCommandDiagnosticsData>
    {
        #region Fields

        private ZenoLoggerCommand _Command;
        private string _StatusMessage;
        private string _ErrorMessage;
        private string _InputHexString;
        private string _InputString;
        private string _OutputHexString;
        private string _OutputString;
        /// <summary>
        /// Checksum taken from the received frame. VerifyCheckSum holds the one recomputed from the
        /// message text, and a mismatch means the frame was rejected.
        /// </summary>
        private int _ReceivedCheckSum;
        private int _VerifyCheckSum;

        #endregion Fields

        #region Properties

        public ZenoLoggerCommand Command
        {
            get { return _Command; }
            set { SetProperty(ref _Command, value); }
        }

        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set { SetProperty(ref _ErrorMessage, value); }
        }

        public string StatusMessage
        {
            get { return _StatusMessage; }
            set { SetProperty(ref _StatusMessage, value); }
        }

        public string InputHexString
        {
            get { return _InputHexString; }
            set { SetProperty(ref _InputHexString, value); }
        }

        public string InputString
        {
            get { return _InputString; }
            set { SetProperty(ref _InputString, value); }
        }

        public string OutputHexString
        {
            get { return _OutputHexString; }
            set { SetProperty(ref _OutputHexString, value); }
        }

        public string OutputString
        {
            get { return _OutputString; }
            set { SetProperty(ref _OutputString, value); }
        }

        public int ReceivedCheckSum
        {
            get { return _ReceivedCheckSum; }
            set { SetProperty(ref _ReceivedCheckSum, value); }
        }

        public int VerifyCheckSum
        {
            get { return _VerifyCheckSum; }
            set { SetProperty(ref _VerifyCheckSum, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Leaves every field at its default: null strings, zero checksums, and Command at Unknown,
        /// the enum's first member.
        /// </summary>
        public void SetDefaultValues()
        {
        }

        /// <summary>
        /// MemberwiseClone copies each field value, including the PropertyChanged handler list from
        /// BindableBase, so listeners of the original are also attached to the clone. Strings are
        /// immutable and can be shared safely between the copies.
        /// </summary>
        public RemoteSerialCommandDiagnosticsData ShallowClone()
        {
            return MemberwiseClone() as RemoteSerialCommandDiagnosticsData;
        }

        #endregion Methods
    }
}

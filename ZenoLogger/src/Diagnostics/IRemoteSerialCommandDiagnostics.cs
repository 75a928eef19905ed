/*
 * Read-only view of the diagnostics for one serial exchange. Both the bindable data class and its
 * event-driven subscriber implement it, so consumers can read either one.
 */
using ZenoLogger.Enums;

namespace ZenoLogger.Diagnostics
{
    internal interface IRemoteSerialCommandDiagnostics
    {
        #region Properties

        ZenoLoggerCommand Command { get; }
        string ErrorMessage { get; }
        string StatusMessage { get; }
        string InputString { get; }
        string OutputString { get; }
        string InputHexString { get; }
        string OutputHexString { get; }
        int ReceivedCheckSum { get; }
        int VerifyCheckSum { get; }

        #endregion Properties
    }
}

/*
 * Commands the remote side can send. Unknown comes first and so is the default; it marks an
 * unrecognised code as an invalid command.
 */
namespace ZenoLogger.Enums
{
    public enum ZenoLoggerCommand
    {
        Unknown,
        SetTime,
        StartSample,
        StopSample,
        CanisterStatus,
        MoveToPosition,
        DataDump
    }
}

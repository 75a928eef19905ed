namespace Norlanex.Infrastructure.Enums;
/// <summary>
/// State of a sequence row or data log item, in the order a sample passes through them, then the
/// end and fault states.
/// </summary>
public enum ChannelStatus
{
    None,
    Disabled,
    Scheduled,
    Queued,
    CountDown,
    Waiting,
    Moving,
    AttachCan,
    PreFlush,
    Sampling,
    PostFlush,
    Completed,
    Aborted,
    ManualAbort,
    Error,
    AboveStartPsia,
    PsiaMax,
    OverFill,
    UnderFill,
    MotorStall
}
